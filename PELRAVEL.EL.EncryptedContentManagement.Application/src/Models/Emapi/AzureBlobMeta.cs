/*
 * Holds a blob resource URI and the SAS token granting access to it.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class AzureBlobMeta
    {
        public string ResourceUri { get; set; }
        public string SasToken { get; set; }
    }
}
