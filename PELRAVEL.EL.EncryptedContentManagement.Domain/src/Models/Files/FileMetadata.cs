using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files
{
    /// <summary>
    /// Extra facts about a stored file. FileName names the data inside an encrypted archive
    /// ("{FileName}.crypt"), which can differ from the archive's own name.
    /// </summary>
    public class FileMetadata
    {
        public string FileName { get; set; }
    }
}
