/*
 * Key names for the items that firmware mappings read from the mapping context.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants
{
    public static class FirmwareDataProfile
    {
        public const string FirmwareServiceUri = "FirmwareServiceUri";
        public const string FirmwareIdKey = "FirmwareId";

    }
}
