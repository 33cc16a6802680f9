/*
 * A file taken out of a zip, with its name, readable as a stream or as a string.
 */
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression
{
    public interface IUnzipedFile
    {
        string FileName { get; }
        Stream GetData();
        string GetStringData();
    }
}
