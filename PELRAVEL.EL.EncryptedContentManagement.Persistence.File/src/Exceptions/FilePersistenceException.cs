/*
 * Declares an exception type that adds no members and forwards every constructor to Exception.
 */
using System;
namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Exceptions
{
    public class FilePersistenceException : Exception
    {
        public FilePersistenceException() : base()
        { }
        public FilePersistenceException(string message) : base(message)
        { }
        /// <summary>
        /// Passing inner keeps the underlying failure available through InnerException.
        /// </summary>
        public FilePersistenceException(string message, Exception inner) : base(message, inner)
        { }
    }
}
