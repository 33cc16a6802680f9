/*
 * Returns a device's firmware id, version and URI, with a flag telling whether it is the latest.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class GetDeviceFirmwareResponse
    {
        public Guid FirmwareId { get; set; }
        public string Version { get; set; }
        public string FirmwareUri { get; set; }
        public bool IsLatest { get; set; }
    }
}
