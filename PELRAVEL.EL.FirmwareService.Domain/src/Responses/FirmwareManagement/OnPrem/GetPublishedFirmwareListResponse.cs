/*
 * Groups published firmware items by device type into those added and those removed.
 */
using System.Collections.Generic;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.FirmwareManagement.OnPrem;

public class GetPublishedFirmwareListResponse
{
    public IDictionary<DeviceType, List<GetPublishedFirmwareItem>> Added { get; set; }

    public IDictionary<DeviceType, List<GetPublishedFirmwareItem>> Removed { get; set; }
}
