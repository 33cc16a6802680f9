/*
 * Decryption contract: RSA with a key, producing a string, and AES over streams or strings, with
 * or without a caller-supplied passphrase.
 */
using System.IO;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography
{
    public interface IDecryptor
    {
        Task<string> DecryptWithRsaAsync(string key, Stream data);
        Task<Stream> DecryptWithAesAsync(string passphrase, Stream data);
        Task<string> DecryptWithAesAsync(string data);
        Task<string> DecryptWithAesAsync(string passphrase, string data);
    }
}
