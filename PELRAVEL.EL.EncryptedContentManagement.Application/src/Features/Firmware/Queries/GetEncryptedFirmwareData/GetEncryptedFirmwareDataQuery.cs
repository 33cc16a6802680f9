using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Firmware;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Firmware.Queries.GetEncryptedFirmwareData;

/// <summary>
/// Asks for the download details of one encrypted firmware of the caller's agency.
/// </summary>
public class GetEncryptedFirmwareDataQuery : IQuery<GetFirmwareDataDto>
{
    public GetEncryptedFirmwareDataQuery(Guid firmwareId)
    {
        FirmwareId = firmwareId;
    }

    public Guid FirmwareId { get; private set; }
}
