namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Firmware.Queries.GetEncryptedFirmwarePackage;

/// <summary>
/// Asks for the encrypted package file of one firmware of the caller's agency.
/// </summary>
public class GetEncryptedFirmwarePackageQuery : IQuery<Stream>
{
    public GetEncryptedFirmwarePackageQuery(Guid firmwareId)
    {
        FirmwareId = firmwareId;
    }

    public Guid FirmwareId { get; private set; }
}
