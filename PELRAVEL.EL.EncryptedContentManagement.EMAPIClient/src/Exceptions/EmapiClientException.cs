/*
 * Defines the exception the client raises when a call fails, carrying the HTTP status code and a
 * separate message meant for users.
 */
using System;
using System.Net;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Exceptions;

public class EmapiClientException : Exception
{
    public HttpStatusCode StatusCode { get; }
    public string UserMessage { get; }

    /// <summary>
    /// The message holds the technical detail, which the clients fill with the raw response body,
    /// while userMessage stays short and readable.
    /// </summary>
    public EmapiClientException(string message, string userMessage, HttpStatusCode statusCode, Exception exception = null) 
        : base(message, exception)
    {
        StatusCode = statusCode;
        UserMessage = userMessage;
    }
}
