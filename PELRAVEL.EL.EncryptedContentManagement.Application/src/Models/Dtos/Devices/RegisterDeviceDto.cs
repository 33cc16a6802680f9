/*
 * Holds the device identifier for a device registration result.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Devices
{
    public class RegisterDeviceDto
    {
        public Guid DeviceId { get; set; }
    }
}
