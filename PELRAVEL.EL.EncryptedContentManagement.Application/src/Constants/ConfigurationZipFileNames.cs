/*
 * Names of the encrypted entries in a configuration zip: an officer list and a device
 * configuration, each paired with its own metadata file.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants
{
    public static class ConfigurationZipFileNames
    {
        public const string ConfigurationOfficers = "officerList.json.crypt";
        public const string ConfigurationOfficersMetadata = "officerList_metadata.json.crypt";
        public const string DeviceConfiguration = "config.xml.crypt";
        public const string DeviceConfigurationMetadata = "config_metadata.json.crypt";
    }
}
