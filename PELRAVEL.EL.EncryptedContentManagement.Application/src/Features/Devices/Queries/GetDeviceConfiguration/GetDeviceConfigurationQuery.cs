using System;
using System.IO;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Queries.GetDeviceConfiguration
{
    /// <summary>
    /// DeviceId is settable because the handler replaces it with the registered id when device-id
    /// rotation is on.
    /// </summary>
    public class GetDeviceConfigurationQuery : IQuery<Stream>
    {
        public GetDeviceConfigurationQuery(Guid deviceId, string deviceSerialNumber)
        {
            DeviceId = deviceId;
            DeviceSerialNumber = deviceSerialNumber;
        }

        public Guid DeviceId { get; set; }

        public string DeviceSerialNumber { get; private set; }
    }
}
