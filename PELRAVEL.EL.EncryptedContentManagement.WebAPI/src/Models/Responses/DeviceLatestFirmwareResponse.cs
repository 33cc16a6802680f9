/*
 * Latest firmware for a device: its Guid, version string and package data Uri.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;

public class DeviceLatestFirmwareResponse
{
    public Guid FirmwareId { get; set; }
    public string Version { get; set; }
    public Uri PackageDataUrl { get; set; }
}
