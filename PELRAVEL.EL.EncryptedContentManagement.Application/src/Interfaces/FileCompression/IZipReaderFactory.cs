/*
 * Creates a disposable zip reader over a given zip stream.
 */
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression
{
    public interface IZipReaderFactory
    {
        IZipReader CreateZipReader(Stream zip);
    }
}
