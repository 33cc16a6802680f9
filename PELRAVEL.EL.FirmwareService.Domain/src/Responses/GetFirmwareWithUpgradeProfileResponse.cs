/*
 * Base firmware response extended with an UpgradeProfile value.
 */
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using Validation;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses;

public class GetFirmwareWithUpgradeProfileResponse : GetFirmwareResponse
{
    public UpgradeProfile UpgradeProfile { get; set; }
}
