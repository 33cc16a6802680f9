/*
 * Carries the inputs for registering a device key: device id, serial number, a stream of key data
 * and a hash, all fixed once the constructor sets them.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.CreateDvrKey;

public class CreateDvrKeyCommand : ICommand<Unit>
{
    public CreateDvrKeyCommand(string deviceId, string deviceSerialNumber, Stream data, string keyHash)
    {
        DeviceId = deviceId;
        DeviceSerialNumber = deviceSerialNumber;
        Data = data;
        KeyHash = keyHash;
    }

    public string DeviceId { get; private set; }
    public string DeviceSerialNumber { get; private set; }
    public Stream Data { get; private set; }
    public string KeyHash { get; private set; }
}
