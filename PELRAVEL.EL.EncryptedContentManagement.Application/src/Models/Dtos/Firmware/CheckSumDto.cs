/*
 * Describes a checksum as a type name and its value, both text.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Firmware
{
    public class CheckSumDto 
    { 
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
