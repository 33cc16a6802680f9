/*
 * Runs the rest of the pipeline first and, when the final status is 401 or 403, writes a security
 * log entry. The entry carries the user id or "N/A", the fixed client id "application", the
 * AccessDenied result and any security exception found on the context. A 401 is logged as
 * information "Authentication failed" and a 403 as a warning "Authorization failed", each with the
 * exception message appended when there is one.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;
using PELRAVEL.EL.Logger.Extensions.SecurityLogProperties;
using PELRAVEL.EL.Logger.Http.Extensions;
using System;
using System.Text;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Middleware
{
    internal class UnauthorizedAccessMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger<UnauthorizedAccessMiddleware> _logger;
        /// <summary>
        /// Placeholder written when the context yields no user id.
        /// </summary>
        private const string PropertyNotAvailable = "N/A";

        public UnauthorizedAccessMiddleware(RequestDelegate next, ILogger<UnauthorizedAccessMiddleware> logger)
        {
            _next = next;
            _logger = logger;
        }

        public async Task Invoke(HttpContext context)
        {
            // Awaited first so the status reflects what later handlers set; if _next throws, the
            // exception propagates and nothing is logged here.
            await _next(context);
            var statusCode = context.Response.StatusCode;

            if (statusCode == StatusCodes.Status401Unauthorized || statusCode == StatusCodes.Status403Forbidden)
            {
                var exception = context.GetSecurityException();
                // A null or empty user id becomes "N/A".
                var userId = string.IsNullOrEmpty(context.GetUserId()) ? PropertyNotAvailable : context.GetUserId();
                var securityPropertiesBuilder = new SecurityPropertiesBuilder()
                    .WithClientId("application")
                    .WithUserId(userId)
                    .WithRequestResult(RequestResults.AccessDenied);
                LogSecurity(statusCode, exception, securityPropertiesBuilder);
            }
        }

        private void LogSecurity(int statusCode, Exception exception, SecurityPropertiesBuilder securityPropertiesBuilder)
        {
            // Only these two codes reach this method, since Invoke filters for them.
            switch (statusCode)
            {
                case StatusCodes.Status401Unauthorized:
                    var authenticationMessage = AppendExceptionMessage("Authentication failed", exception);
                    _logger?.LogSecurityInformation(authenticationMessage, securityPropertiesBuilder, exception);
                    break;
                case StatusCodes.Status403Forbidden:
                    var authorizationMessage = AppendExceptionMessage("Authorization failed", exception);
                    _logger?.LogSecurityWarning(authorizationMessage, securityPropertiesBuilder, exception);
                    break;
            }
        }

        private static string AppendExceptionMessage(string message, Exception exception = null)
        {
            // Example: "Authorization failed" with an exception message "Missing scope" gives
            // "Authorization failed message: Missing scope".
            if (exception == null) return message;
            StringBuilder sb = new StringBuilder(message);
            sb.Append($" message: {exception.Message}");
            return sb.ToString();
        }
    }
}
