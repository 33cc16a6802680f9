/*
 * Client for configuration data: officers come back as a typed response model, while a device's
 * configuration comes back as a raw XmlDocument that callers must read themselves.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses;
using System.Threading.Tasks;
using System.Xml;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients
{
    public interface IConfigurationsClient
    {
        Task<GetConfigurationOfficersResponse> GetConfigurationOfficersAsync(GetConfigurationOfficersRequest request);

        Task<XmlDocument> GetDeviceConfigurationAsync(GetDeviceConfigurationRequest request);
    }
}
