/*
 * Returns the Guid assigned to a newly registered device.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;

public class RegisterDeviceResponse
{
    public Guid DeviceId { get; set; }
}
