/*
 * Firmware metadata plus two required file names, one for the firmware binary and one for the
 * release notes.
 */
using System.ComponentModel.DataAnnotations;
using PELRAVEL.EL.FirmwareService.Domain.Common;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class AddFirmwareRequest : Firmware
{
    [Required]
    public string FirmwareFileName { get; set; }

    [Required]
    public string ReleaseNotesFileName { get; set; }
}
