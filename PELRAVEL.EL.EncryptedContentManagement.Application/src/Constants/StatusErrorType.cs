/*
 * Error type codes in upper snake case, each matching the StatusErrorMessages template of the same
 * name.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants
{
    public static class StatusErrorType
    {
        public const string TransferHashMismatch = "TRANSFER_HASH_MISMATCH";
        public const string HashMismatch = "HASH_MISMATCH";
        public const string DecryptError = "DECRYPT_ERROR";
    }
}
