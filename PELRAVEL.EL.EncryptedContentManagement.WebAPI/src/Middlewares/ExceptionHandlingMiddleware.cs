/*
 * Wraps the rest of the pipeline and turns any exception thrown downstream into a JSON
 * ErrorResponse. The exception's type picks the HTTP status and error code, and the mapping
 * classes translate validation phases, validation codes and status codes. Exceptions that match no
 * case become 503 with InternalServerError and a fixed message. Within this class, only EMAPI
 * 401/403 failures and security exceptions are written to the log.
 */
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Exceptions;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;
using PELRAVEL.EL.ServiceCore.Models;
using Newtonsoft.Json;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares
{
    public class ExceptionHandlingMiddleware
    {
        /// <summary>
        /// Body message used only when no branch built a response, which is the default case.
        /// </summary>
        private const string _defaultErrorMessage = "Something went wrong.";

        private readonly RequestDelegate _next;
        private readonly ILogger<ExceptionHandlingMiddleware> _logger;

        public ExceptionHandlingMiddleware(RequestDelegate next, ILogger<ExceptionHandlingMiddleware> logger)
        {
            _next = next;
            _logger = logger;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                await _next.Invoke(context);
            }
            catch (Exception exception)
            {
                await HandleExceptionAsync(context, exception);
            }
        }

        private Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            HttpStatusCode statusCode;
            ErrorCodes errorCode;

            string response = string.Empty;

            switch (exception)
            {
                // Only the first failure and its first message are reported; for example, phase
                // "ResourceAvailability" with code "NotFound" yields 404 and NotFoundError.
                case ApplicationValidationException ex:
                    statusCode = ValidationPhaseToStatusCodeMappings.Map(ex.ValidationPhase);

                    var failureDto = ex.Failures.First();
                    errorCode = ValidationCodeToErrorCodeMappings.Map(failureDto.Code);

                    response = JsonConvert.SerializeObject(new ErrorResponse(new Error(errorCode, failureDto.Messages.First())));
                    break;
                // Service exceptions are always 400; only the error code varies, taken from the
                // exception's own code.
                case ServiceApplicationException ex:
                    errorCode = ValidationCodeToErrorCodeMappings.Map(ex.ErrorCode);
                    statusCode = HttpStatusCode.BadRequest;

                    response = JsonConvert.SerializeObject(new ErrorResponse(new Error(errorCode, ex.Message)));
                    break;
                // The guard admits only 4xx statuses from the EMAPI client; a 5xx from it falls
                // through to the default case and becomes 503.
                case EmapiClientException ex when ex.StatusCode is >= HttpStatusCode.BadRequest and < HttpStatusCode.InternalServerError:
                    // A downstream 401 or 403 is logged and reported to the caller as 503, which
                    // maps to InternalServerError; other 4xx pass through, so 404 becomes
                    // NotFoundError and 422 becomes ValidationError.
                    if (ex.StatusCode == HttpStatusCode.Unauthorized || ex.StatusCode == HttpStatusCode.Forbidden)
                    {
                        _logger.LogError(ex, "Emapi request failed with status {status}", (int)ex.StatusCode);
                        statusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else
                    {
                        statusCode = ex.StatusCode;
                    }

                    errorCode = StatusCodeToErrorCodeMappings.Map(statusCode);

                    response = JsonConvert.SerializeObject(new ErrorResponse(new Error(errorCode, ex.Message)));
                    break;
                // The exception's status is used as is; StatusCodeToErrorCodeMappings throws if it
                // is below 400.
                case DeviceRegistrationConflictException ex:
                    statusCode = ex.StatusCode;

                    errorCode = StatusCodeToErrorCodeMappings.Map(statusCode);

                    response = JsonConvert.SerializeObject(new ErrorResponse(new Error(errorCode, ex.Message)));
                    break;
                case ApplicationSecurityException ex:
                    // Security failures are logged as a security warning. The reply uses the
                    // exception's own status code, always with ValidationError.
                    _logger.LogSecurityWarning(ex.Message, RequestResults.Fail, "N/A", "application", ex);

                    statusCode = ex.StatusCode;
                    errorCode = ErrorCodes.ValidationError;

                    response = JsonConvert.SerializeObject(new ErrorResponse(new Error(errorCode, ex.Message)));
                    break;
                // No body is built here, so the empty response falls through to the default
                // message below.
                default:
                    statusCode = HttpStatusCode.ServiceUnavailable;
                    errorCode = ErrorCodes.InternalServerError;
                    break;
            }

            // Content type and status are set before the body is written.
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = (int)statusCode;

            // Every named case serializes a non-empty body, so only the default case reaches this.
            if (string.IsNullOrEmpty(response))
            {
                response = JsonConvert.SerializeObject(new ErrorResponse(errorCode, _defaultErrorMessage));
            }

            return context.Response.WriteAsync(response);
        }
    }
}
