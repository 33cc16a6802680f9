/*
 * A stored file keyed by a string Id, pairing its data stream with metadata.
 */
using System.IO;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files;

public class FileEntity : Entity<string>
{
    public Stream Data { get; set; }
    public FileMetadata Metadata { get; set; }
}
