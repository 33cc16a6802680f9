/*
 * Wraps the device types offered as dropdown choices.
 */
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using System.Collections.Generic;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.Dropdown;

public class DeviceTypesDropdownOptions
{
    public IEnumerable<DeviceType> DeviceTypes { get; set; }
}
