/*
 * Public key string returned together with its ElPublicKeyMetadataDto metadata.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class KeyResponse
    {
        public string PublicKey { get; set; }
        public ElPublicKeyMetadataDto Metadata { get; set; }
    }
}
