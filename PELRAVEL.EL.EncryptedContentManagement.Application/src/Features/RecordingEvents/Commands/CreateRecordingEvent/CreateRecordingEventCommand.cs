/*
 * Immutable request for creating a recording event: it carries the event's Reid, the uploaded
 * metadata zip stream, hashes, the device id and the serial number, all set once in the
 * constructor and read by the create handler.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CreateRecordingEvent;

using Interfaces.MediatR;
using Models.Dtos.RecordingEvents;

public class CreateRecordingEventCommand :
    ICommand<RecordingEventDto>
{
    public CreateRecordingEventCommand(
        string reid,
        Stream metadataZip,
        string transferHash,
        Guid deviceId,
        string keyHash,
        string deviceSerialNumber)
    {
        Reid = reid;
        MetadataZip = metadataZip;
        TransferHash = transferHash;
        Deviceid = deviceId;
        KeyHash = keyHash;
        DeviceSerialNumber = deviceSerialNumber;
    }

    /// <summary>
    /// Besides selecting the stored event, the Reid also names the encrypted metadata entry inside
    /// MetadataZip.
    /// </summary>
    public string Reid { get; private set; }

    public Stream MetadataZip { get; private set; }

    public string TransferHash { get; private set; }

    public Guid Deviceid { get; private set; }
    
    public string KeyHash { get; private set; }
    
    public string DeviceSerialNumber { get; private set; }
}
