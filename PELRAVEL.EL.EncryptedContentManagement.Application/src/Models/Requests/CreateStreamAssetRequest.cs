/*
 * Extends an asset creation request with a stream number held as text.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class CreateStreamAssetRequest : CreateAssetRequest
    {
        public string StreamNumber { get; set; }
    }
}
