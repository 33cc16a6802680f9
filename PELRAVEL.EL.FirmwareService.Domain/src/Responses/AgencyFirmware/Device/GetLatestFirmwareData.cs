/*
 * Latest-firmware variant that adds Meta and sets IsLatest to true at construction.
 */
using PELRAVEL.EL.FirmwareService.Domain.Common;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware.Device;

public class GetLatestFirmwareData : GetFirmwareData
{
    public MetaAttribute Meta { get; set; }

    public GetLatestFirmwareData()
    {
        IsLatest = true;
    }
}
