/*
 * Names the algorithm behind an asset's digital hash as a byte; None is zero.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Enums
{
    public enum HashType : byte
    {
        None = 0x0,
        MD2 = 0xa,
        MD4 = 0xb,
        MD5 = 0xc,
        MD6 = 0xd,

        SHA1 = 0x14,
        SHA224 = 0x15,
        SHA256 = 0x16,
        SHA384 = 0x17,
        SHA512 = 0x18,
        SHA3 = 0x19,
    }
}
