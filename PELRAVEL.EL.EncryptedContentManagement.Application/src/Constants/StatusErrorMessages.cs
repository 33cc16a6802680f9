/*
 * Composite format templates for status errors, paired by name with the StatusErrorType codes.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants
{
    public static class StatusErrorMessages
    {
        /// <summary>
        /// Takes three arguments in order: file name, actual transfer hash, expected transfer hash.
        /// </summary>
        public const string TransferHashMismatch = "File {0} transfer hash {1} did not match expected transfer hash {2}";
        public const string HashMismatch = "File {0} hash did not match expected hash";
        public const string DecryptError = "Unable to decrypt file {0}";
    }
}
