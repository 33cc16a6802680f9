namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    /// <summary>
    /// A single related-resource link.
    /// </summary>
    public class RelatedLinks
    {
        public string Href { get; set; }
    }
}
