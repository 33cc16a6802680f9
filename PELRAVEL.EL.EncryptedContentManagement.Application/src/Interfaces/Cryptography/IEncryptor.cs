/*
 * Encryption counterpart of IDecryptor: AES over streams or strings, optionally with a key, and
 * RSA that turns a string into an encrypted stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography
{
    public interface IEncryptor
    {
        Task<Stream> EncryptWithAesAsync(string key, Stream data);
        Task<string> EncryptWithAesAsync(string data);
        Task<string> EncryptWithAesAsync(string key, string data);
        Task<Stream> EncryptWithRsaAsync(string key, string data);
    }
}
