/*
 * Firmware result whose firmware and release-notes URIs callers can set, while file names, id and
 * device type are read-only.
 */
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses
{
    public interface IGetFirmwareWithUri
    {
        Uri FirmwareUri { get; set; }
        Uri ReleaseNotesUri { get; set; }
        string FirmwareFileName { get; }
        string ReleaseNotesFileName { get; }
        Guid Id { get; }
        DeviceType DeviceType { get; }
    }
}
