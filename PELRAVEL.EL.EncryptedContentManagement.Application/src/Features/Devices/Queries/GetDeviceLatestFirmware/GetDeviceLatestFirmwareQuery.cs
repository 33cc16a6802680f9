using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Devices;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Queries.GetDeviceLatestFirmware;

/// <summary>
/// Asks for the newest firmware of a device; the serial number decides the device id when device-id
/// rotation is on.
/// </summary>
public class GetDeviceLatestFirmwareQuery : IQuery<DeviceLatestFirmwareDto>
{
    public GetDeviceLatestFirmwareQuery(string serialNumber, Guid deviceId)
    {
        SerialNumber = serialNumber;
        DeviceId = deviceId;
    }

    public string SerialNumber { get; private set; }
    public Guid DeviceId { get; private set; }
}
