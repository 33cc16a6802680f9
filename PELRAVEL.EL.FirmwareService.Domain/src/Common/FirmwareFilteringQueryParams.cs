/*
 * Optional listing filters, all nullable and init-only; Status holds an array of nullable integer
 * codes.
 */
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Common;

public class FirmwareFilteringQueryParams
{
    public string? Name { get; init; }

    public int?[] Status { get; init; }

    public bool? Intermediate { get; init; }

    public DeviceType? DeviceType { get; init; }
}
