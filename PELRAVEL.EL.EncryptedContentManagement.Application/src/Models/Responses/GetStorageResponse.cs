/*
 * Returns a storage resource path as text.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class GetStorageResponse
    {
        public string ResourcePath { get; set; }
    }
}
