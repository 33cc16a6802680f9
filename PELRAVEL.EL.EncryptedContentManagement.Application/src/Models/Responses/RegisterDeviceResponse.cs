/*
 * Returns a registered device's id along with a system time value.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class RegisterDeviceResponse
    {
        public Guid DeviceId { get; set; }
        public DateTime SystemTime { get; set; }
    }
}
