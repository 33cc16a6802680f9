/*
 * Identifies a device's latest firmware by id and version, with a package data URL.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Devices
{
    public class DeviceLatestFirmwareDto
    {
        public Guid FirmwareId { get; set; }
        public string Version { get; set; }
        public string PackageDataUrl { get; set; }
    }
}
