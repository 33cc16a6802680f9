/*
 * Base firmware description that the request and response types inherit; Required marks the fields
 * that data-annotation validation checks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using PELRAVEL.EL.FirmwareService.Domain.JsonConverters;
using Newtonsoft.Json;

namespace PELRAVEL.EL.FirmwareService.Domain.Common;

public class Firmware
{
    [Required]
    public string Name { get; set; }

    [Required]
    public DeviceType DeviceType { get; set; }

    public string Remarks { get; set; }

    [Required]
    public FirmwareVersion Version { get; set; }

    /// <summary>
    /// Newtonsoft reads and writes this value through DateOnlyJsonConverter.
    /// </summary>
    [Required]
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly ReleaseDate { get; set; }
}
