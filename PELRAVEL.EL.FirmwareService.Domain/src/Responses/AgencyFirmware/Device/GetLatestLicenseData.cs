/*
 * Presents a license in the same JSON shape as firmware data. Device type, version and IsLatest
 * are fixed values, and the license text travels in the firmwareUri field.
 */
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware.Device;

public class GetLatestLicenseData
{
    [JsonProperty("firmwareId")]
    public Guid Id { get; init; }

    [JsonProperty("deviceType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public DeviceType DeviceType => DeviceType.License;

    [JsonProperty("version")]
    public FirmwareVersion Version => FirmwareVersion.Create("1.0.0");

    [JsonProperty("firmwareUri")]
    public string LicenseData { get; init; }

    [JsonProperty("isLatest")]
    public bool IsLatest => true;
}
