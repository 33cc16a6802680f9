/*
 * Returned after a firmware is added: its metadata with the Id, current status, file names and
 * separate upload URIs for the firmware and the release notes.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.FirmwareManagement;

public class AddFirmwareResponse : Firmware
{
    public Guid Id { get; set; }

    public FirmwareStatus CurrentStatus { get; set; }

    public string FirmwareFileName { get; set; }

    public string ReleaseNotesFileName { get; set; }

    public Uri UploadFirmwareUri { get; set; }
    public Uri UploadReleaseNotesUri { get; set; }
}
