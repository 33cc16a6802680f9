/*
 * A subtype of EmapiClientException that marks failures in the state capture calls, so callers can
 * catch those failures apart from other client errors.
 */
using System;
using System.Net;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Exceptions;

public class StateCapturesEmapiClientException : EmapiClientException
{
    public StateCapturesEmapiClientException(string message, string userMessage, HttpStatusCode statusCode, Exception exception = null) 
        : base(message, userMessage, statusCode, exception)
    {
    }
}
