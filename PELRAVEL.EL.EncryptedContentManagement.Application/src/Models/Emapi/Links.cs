/*
 * Holds paging links for a response, self, first, next, previous and last, plus a related link.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class Links
    {
        public string Self { get; set; }
        public string First { get; set; }
        public string Next { get; set; }
        public string Prev { get; set; }
        public string Last { get; set; }
        public RelatedLinks Related { get; set; }
    }
}
