/*
 * On-prem latest-firmware reply that adds creation and update times and both file names to the
 * base response.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.FirmwareManagement.OnPrem;

public class GetLatestFirmwareResponse :  GetFirmwareResponse
{
    public DateTime CreationDate { get; set; }

    public DateTime LastUpdated { get; set; }

    public string FirmwareFileName { get; set; }

    public string ReleaseNotesFileName { get; set; }
}
