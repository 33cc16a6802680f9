/*
 * Requests a device configuration by device and agency ids; the constructor sets both, and both
 * remain settable afterwards.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class GetDeviceConfigurationRequest
    {
        public GetDeviceConfigurationRequest(Guid deviceId, Guid agencyId)
        {
            DeviceId = deviceId;
            AgencyId = agencyId;
        }

        public Guid DeviceId { get; set; }
        public Guid AgencyId { get; set; }
    }
}
