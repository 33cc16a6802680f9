/*
 * Builds a zip stream from any number of named entries passed as params.
 */
using System.IO;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression
{
    public interface IZipFactory
    {
        Task<Stream> CreateAsync(params IZipEntry[] zipEntries);
    }
}
