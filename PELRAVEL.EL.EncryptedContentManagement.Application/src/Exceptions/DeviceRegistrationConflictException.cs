/*
 * Conflict exception whose StatusCode is always 409 Conflict, with a UserMessage kept apart from
 * the internal Message and an optional inner exception.
 */
using System;
using System.Net;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;

public class DeviceRegistrationConflictException : Exception
{
    public string UserMessage { get; }
    public HttpStatusCode StatusCode { get;} = HttpStatusCode.Conflict;

    public DeviceRegistrationConflictException(string message, string userMessage, Exception? exception = null) : base(message, exception)
    {
        UserMessage = userMessage;
    }
}
