/*
 * Device-facing firmware description whose JSON names are fixed by JsonProperty, so renaming a C#
 * property leaves the wire format unchanged.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware.Device;

public class GetFirmwareData
{
    [JsonProperty("firmwareId")]
    public Guid Id { get; set; }

    [JsonProperty("deviceType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public DeviceType DeviceType { get; set; }

    [JsonProperty("version")]
    public FirmwareVersion Version { get; set; }

    [JsonProperty("firmwareUri")]
    public Uri FilePath { get; set; }

    [JsonProperty("isLatest")]
    public bool IsLatest { get; set; }
}
