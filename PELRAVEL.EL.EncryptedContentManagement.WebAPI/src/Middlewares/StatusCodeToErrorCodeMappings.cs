using System.Net;
using PELRAVEL.EL.ServiceCore.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares
{
    /// <summary>
    /// Converts an error HTTP status into an ErrorCodes value.
    /// </summary>
    public static class StatusCodeToErrorCodeMappings
    {
        public static ErrorCodes Map(HttpStatusCode statusCode)
        {
            // Statuses below 400 are rejected because they are not errors.
            if (statusCode < HttpStatusCode.BadRequest)
            {
                throw new ArgumentException($"Cannot map non error status code to error code", nameof(statusCode));
            }

            // 404 maps to NotFoundError and 409 to Conflict. Other 4xx codes map to ValidationError
            // and 5xx codes to InternalServerError; for example, 422 maps to ValidationError.
            return statusCode switch
            {
                HttpStatusCode.NotFound => ErrorCodes.NotFoundError,
                HttpStatusCode.Conflict => ErrorCodes.Conflict,
                _ when statusCode < HttpStatusCode.InternalServerError => ErrorCodes.ValidationError,
                _ => ErrorCodes.InternalServerError
            };
        }
    }
}
