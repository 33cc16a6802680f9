/*
 * Maps a validation phase name to the HTTP status used for a validation error response.
 */
using System.Net;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares
{
    public static class ValidationPhaseToStatusCodeMappings
    {
        public static HttpStatusCode Map(string validationPhase)
        {
            // Null, empty or whitespace-only phases throw ArgumentException.
            if (string.IsNullOrWhiteSpace(validationPhase))
            {
                throw new ArgumentException($"Validation phase must not be empty.", nameof(validationPhase));
            }

            // Matching is exact; for example, "Authorization" gives 401, and any unlisted phase
            // throws InvalidOperationException instead of falling back to a default.
            return validationPhase switch
            {
                "Default" => HttpStatusCode.BadRequest,
                "Data" => HttpStatusCode.BadRequest,
                "ResourceAvailability" => HttpStatusCode.NotFound,
                "Authorization" => HttpStatusCode.Unauthorized,
                _ => throw new InvalidOperationException($"There's no mapping for validation phase: {validationPhase}.")
            };
        }
    }
}
