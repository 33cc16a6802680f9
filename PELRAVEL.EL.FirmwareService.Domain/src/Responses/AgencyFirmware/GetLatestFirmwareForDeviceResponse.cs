/*
 * Minimal latest-firmware reply for a device: id, device type, version and a Meta attribute, with
 * no file URIs.
 */
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware;

public class GetLatestFirmwareForDeviceResponse
{
    public Guid Id { get; set; }

    public DeviceType DeviceType { get; set; }

    public FirmwareVersion Version { get; set; }

    public MetaAttribute Meta { get; set; }
}
