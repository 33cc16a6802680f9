using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Mappings;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data
{
    /// <summary>
    /// Files keyed by their path. SaveAsync writes the data under FolderPath/FileName;
    /// EncryptAsync turns a saved file into the encrypted archive that the send jobs read.
    /// </summary>
    public interface IFileRepository : IRepository<FileEntity, string>
    {
        Task<FileEntity> SaveAsync(UploadFileOptions options);

        Task EncryptAsync(FileEntity file, string keyHash);
    }
}
