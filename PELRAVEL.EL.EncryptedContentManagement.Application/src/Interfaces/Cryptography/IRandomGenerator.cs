/*
 * Source of random data, either as a Base64 string or as a byte array of a requested length.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography
{
    public interface IRandomGenerator
    {
        string GenerateBase64String();
        byte[] GenerateBytes(int length);
    }
}
