/*
 * Holds the About link text that accompanies an API error.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class ErrorLinks
    {
        public string About { get; set; }
    }
}
