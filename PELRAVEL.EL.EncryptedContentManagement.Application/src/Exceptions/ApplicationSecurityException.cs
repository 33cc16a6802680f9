/*
 * Exception that carries an HTTP status code next to its message, so whatever catches it can
 * answer with that status; the two-argument constructor leaves InnerException null.
 */
using System;
using System.Net;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;

public class ApplicationSecurityException : Exception
{
    public HttpStatusCode StatusCode { get; }

    public ApplicationSecurityException(String message, HttpStatusCode httpStatusCode) : this(message, httpStatusCode,
        null)
    {
    }

    public ApplicationSecurityException(String message, HttpStatusCode httpStatusCode, Exception innerException) : base(
        message, innerException)
    {
        StatusCode = httpStatusCode;
    }
}
