/*
 * A named stream to be placed in a zip; it is disposable, so its owner must release it after use.
 */
using System;
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression
{
    public interface IZipEntry : IDisposable
    {
        string Name { get; }
        Stream Data { get; }
    }
}
