/*
 * Pairs a name with a readable stream, either built in memory from text or taken from the caller,
 * and disposes that stream when the entry is disposed.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;

using System;
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Cryptography
{
    public class ZipEntry :
        IZipEntry, IDisposable
    {
        public ZipEntry(string name, string data)
        {
            Name = name;

            var memoryStream = new MemoryStream();

            var writer = new StreamWriter(memoryStream);
            writer.Write(data);
            writer.Flush();
            // The writer is left undisposed because disposing it would close the memory stream;
            // rewinding lets readers start at the first byte.
            memoryStream.Position = 0;

            Data = memoryStream;
        }

        public ZipEntry(string name, Stream data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }
        public Stream Data { get; }

        public void Dispose()
        {
            Data?.Dispose();
        }
    }
}
