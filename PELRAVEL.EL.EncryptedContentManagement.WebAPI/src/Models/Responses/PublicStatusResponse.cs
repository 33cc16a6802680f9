/*
 * Status reply whose only content is a version string.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class PublicStatusResponse
    {
        public string Version { get; set; }
    }
}
