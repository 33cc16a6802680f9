/*
 * Firmware response plus the URIs and file names for the firmware and its release notes,
 * implementing IGetFirmwareWithUri.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware;

public class GetFirmwareWithUrlsResponse : GetFirmwareResponse, IGetFirmwareWithUri
{
    public Uri FirmwareUri { get; set; }

    public Uri ReleaseNotesUri { get; set; }

    public string FirmwareFileName { get; set; }

    public string ReleaseNotesFileName { get; set; }
}
