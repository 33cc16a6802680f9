/*
 * Requests device firmware by a device id held as a string.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class GetDeviceFirmwareRequest
    {
        public string DeviceId { get; set; }
    }
}
