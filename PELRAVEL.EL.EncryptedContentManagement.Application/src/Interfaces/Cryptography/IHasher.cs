/*
 * Hashing contract: MD5 over a stream and SHA-256 over text, each returned as a string.
 */
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography
{
    public interface IHasher
    {
        public string GetMD5Hash(Stream metadataZip);
        public string GetSHA256Hash(string text);
    }
}
