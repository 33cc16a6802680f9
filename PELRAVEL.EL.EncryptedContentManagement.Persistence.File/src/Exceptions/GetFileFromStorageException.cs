/*
 * Exception type with no extra state; its constructors only forward the message and cause to the
 * base class.
 */
using System;
namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Exceptions
{
    public class GetFileFromStorageException : Exception
    {
        public GetFileFromStorageException() : base()
        { }
        /// <summary>
        /// The message is exposed unchanged through the Message property.
        /// </summary>
        public GetFileFromStorageException(string message) : base(message)
        { }
        public GetFileFromStorageException(string message, Exception inner) : base(message, inner)
        { }
    }
}
