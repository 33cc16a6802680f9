/*
 * Declares an exception type that holds no state of its own; each constructor only forwards its
 * arguments to Exception.
 */
using System;
namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Exceptions
{
    public class DeleteFileFromStorageException : Exception
    {
        public DeleteFileFromStorageException() : base()
        { }
        public DeleteFileFromStorageException(string message) : base(message)
        { }
        /// <summary>
        /// Keeping inner as InnerException leaves the original cause and its stack reachable.
        /// </summary>
        public DeleteFileFromStorageException(string message, Exception inner) : base(message, inner)
        { }
    }
}
