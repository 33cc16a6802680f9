/*
 * Request asking for a Stream for one device configuration and device serial number; the
 * constructor sets both values once and they are read-only afterwards.
 */
using System.IO;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Configurations.Queries.GetConfigurationOfficers
{
    public class GetConfigurationOfficersQuery : IQuery<Stream>
    {
        public GetConfigurationOfficersQuery(string deviceConfigurationId, string deviceSerialNumber)
        {
            DeviceConfigurationId = deviceConfigurationId;
            DeviceSerialNumber = deviceSerialNumber;
        }

        public string DeviceConfigurationId { get; private set; }

        public string DeviceSerialNumber { get; private set; }
    }
}
