/*
 * Device registration data: serial number, friendly name, config and firmware versions, and device
 * type. ConfigurationId is nullable, so it may be omitted.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;

public class RegisterDeviceRequest
{
    public string SerialNumber { get; set; }
    public string FriendlyName { get; set; }
    public string ConfigVersion { get; set; }
    public Guid? ConfigurationId { get; set; }
    public string FirmwareVersion { get; set; }
    public string DeviceType { get; set; }
}
