namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Firmware.Queries.GetFirmwareEncryptionKey;

/// <summary>
/// Asks for a firmware's key, wrapped for the device with this serial number.
/// </summary>
public class GetFirmwareEncryptionKeyQuery : IQuery<Stream>
{
    public GetFirmwareEncryptionKeyQuery(Guid firmwareId, string deviceSerialNumber)
    {
        FirmwareId = firmwareId;
        DeviceSerialNumber = deviceSerialNumber;
    }

    public Guid FirmwareId { get; private set; }
    public string DeviceSerialNumber { get; private set; }
}
