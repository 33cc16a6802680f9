/*
 * Identifies a configuration and agency, both as strings, for an officers lookup.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class GetConfigurationOfficersRequest
    {
        public string ConfigurationId { get; set; }
        public string AgencyId { get; set; }
    }
}
