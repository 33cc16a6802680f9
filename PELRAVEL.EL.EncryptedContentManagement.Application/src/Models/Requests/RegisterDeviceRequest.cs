/*
 * Carries a device's serial number, friendly name, type, and firmware and config versions for
 * registration; DeviceConfigurationId is nullable and may be omitted.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class RegisterDeviceRequest
    {
        public string SerialNumber { get; set; }
        public string FriendlyName { get; set; }
        public string ConfigVersion { get; set; }
        public Guid? DeviceConfigurationId { get; set; }
        public string FirmwareVersion { get; set; }
        public string DeviceType { get; set; }

    }
}
