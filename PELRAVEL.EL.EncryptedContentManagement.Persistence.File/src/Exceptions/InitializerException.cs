/*
 * Exception type with no members of its own, built only through the three base Exception
 * constructors.
 */
using System;
namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Exceptions
{
    public class InitializerException : Exception
    {
        /// <summary>
        /// With no arguments, Message falls back to the default text supplied by Exception.
        /// </summary>
        public InitializerException() : base()
        { }
        public InitializerException(string message) : base(message)
        { }
        public InitializerException(string message, Exception inner) : base(message, inner)
        { }
    }
}
