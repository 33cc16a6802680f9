/*
 * Reads a zip: all files, one file by name, or a check that a name exists. It is disposable, so
 * dispose it when done.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression
{
    public interface IZipReader : IDisposable
    {
        Task<IEnumerable<IUnzipedFile>> Unzip();
        Task<IUnzipedFile> Unzip(string fileName);
        Task<bool> Exists(string fileName);
    }
}
