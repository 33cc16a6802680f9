/*
 * Exception for cryptographic failures, built from a message and, optionally, the exception that
 * caused it.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;

public class CryptographyException : Exception
{

    public CryptographyException(string message) : base(message)
    {
    }

    public CryptographyException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
