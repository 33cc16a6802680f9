/*
 * Decrypts an encrypted random key read from a stream, given its key hash and optionally an
 * agency, and returns the key as a string.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography
{
    public interface IRandomKeyDecryptor
    {
        Task<string> DecryptAsync(Stream encryptedRandomKey, Guid agencyId, string keyHash);
        Task<string> DecryptAsync(Stream encryptedRandomKey, string keyHash);
    }
}
