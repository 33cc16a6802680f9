/*
 * Exception thrown for a Firmware Service call whose status is neither 200 nor 204. It carries the
 * status code, the response correlation id and the error body when that body is a JSON object.
 */
using System;
using System.Net;
using System.Text.Json.Nodes;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Exceptions;

public class FirmwareServiceResponseException : Exception
{
    public readonly HttpStatusCode StatusCode;
    public readonly string CorrelationId;
    public JsonObject Content;

    public FirmwareServiceResponseException(HttpStatusCode statusCode, string message, string correlationId, JsonObject content = null, Exception exception = null) 
        : base(message, exception)
    {
        StatusCode = statusCode;
        CorrelationId = correlationId;
        Content = content;
    }
}
