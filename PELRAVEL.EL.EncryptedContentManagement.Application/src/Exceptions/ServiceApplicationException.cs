/*
 * Base application exception that adds an optional ErrorCode; the shorter constructors chain to
 * the full one and leave ErrorCode and InnerException null when they are not given.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;

public class ServiceApplicationException : Exception
{
    public ServiceApplicationException(string message) : this(message, null, null)
    {
    }

    public ServiceApplicationException(string message, string errorCode) : this(message, errorCode, null)
    {
    }

    public ServiceApplicationException(string message, string errorCode, Exception innerException) : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    public string ErrorCode { get; }
}
