using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography
{
    public interface IKeyGenerator
    {
        /// <summary>
        /// Generates RSA key pair
        /// </summary>
        /// <returns>(PublicKey, PrivateKey)</returns>
        Task<(string, string)> GenerateRsaKeyAsync();
    }
}
