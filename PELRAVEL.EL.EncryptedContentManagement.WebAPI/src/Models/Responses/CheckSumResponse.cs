/*
 * Checksum given as a type string and a value string, nested in FirmwareDataResponse.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;

public class CheckSumResponse
{
    public string Type { get; set; }
    public string Value { get; set; }
}
