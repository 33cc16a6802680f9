/*
 * Byte-backed key state: Active is 0, Obsolete is 1.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Enums
{
    public enum ElKeyStatus : byte
    {
        Active,
        Obsolete
    }
}
