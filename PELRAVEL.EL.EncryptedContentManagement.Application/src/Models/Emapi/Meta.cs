/*
 * Wraps response metadata, here only Azure blob access details.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class Meta
    {
        public AzureBlobMeta AzureBlob { get; set; }
    }
}
