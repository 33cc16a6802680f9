/*
 * Pairs a public key string with its version and hash metadata.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos
{
    public class ElPublicKeyDto
    {
        public string PublicKey { get; set; }
        public ElPublicKeyMetadataDto Metadata { get; set; }
    }
}
