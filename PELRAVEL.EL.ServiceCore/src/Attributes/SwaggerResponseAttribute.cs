/*
 * Extends the Swashbuckle response attribute so that common HTTP status codes get a standard
 * HTML-formatted description automatically. The one-argument constructor picks the text from the
 * code. The overload with a description uses the given text unchanged. The class allows several
 * uses per class or method, so one action can document many responses.
 */
using System;
using Swashbuckle.AspNetCore.Annotations;

namespace PELRAVEL.EL.ServiceCore.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class SwaggerResponseAttribute : Swashbuckle.AspNetCore.Annotations.SwaggerResponseAttribute
{
    public SwaggerResponseAttribute(int statusCode, Type? type=null) : base(statusCode, type: type)
    {
        // For example, 404 gets the "Not Found" text, while an unlisted code such as 422 keeps
        // whatever Description the base constructor set.
        Description = statusCode switch
        {
            200 => "<b>Ok</b> - The operation was successful.",
            201 => "<b>Created</b> - The request succeeded and a new resource was created as a result.",
            202 => "<b>Accepted</b> - The request has been received but the processing has not been completed",
            204 => "<b>No Content</b> - The operation was successful.",
            302 => "<b>Found</b> - Resource found, its location is provided in the 'Location' header.",
            400 => "<b>Bad Request</b> - The server cannot or will not process the request due to something that is perceived to be a client error.",
            401 => "<b>Unauthorized</b> - Request has not been completed because it lacks valid authentication credentials for the requested resource.",
            403 => "<b>Forbidden</b> - Client is not authorized to perform the requested operation or is not authorized to access the requested resource.",
            404 => "<b>Not Found</b> - Record not found.",
            409 => "<b>Conflict</b> - Record already exists.",
            500 => "<b>Internal Error</b> - The service is unable to fulfill the request at this time.",
            _ => Description
        };
    }

    /// <summary>
    /// An explicit description bypasses the standard texts entirely, even for listed codes.
    /// </summary>
    public SwaggerResponseAttribute(int statusCode, string description, Type? type=null) : base(statusCode, description, type)
    {

    }
}
