/*
 * Serves the error route. It turns the exception captured by the exception-handler middleware into
 * a JSON response. A FluentValidation ValidationException becomes a 400 response listing each
 * failure's code, message and property. Any other exception, or none, becomes a 500 response with
 * a generic message. The AllowAnonymous attribute is the metadata AllowAnonymousAuthenticator
 * looks for, so the API key handler lets this route through without a key.
 */
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;
using PELRAVEL.EL.ServiceCore.Models;
using System.Linq;

namespace PELRAVEL.EL.ServiceCore.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
[AllowAnonymous]
public class ErrorsController : ControllerBase
{
    public const string Route = "error";

    private readonly ILogger<ErrorsController> _logger;

    public ErrorsController(ILogger<ErrorsController> logger)
    {
        _logger = logger;
    }

    [Route(Route)]
    public IActionResult Error()
    {
        // The feature is present only when the request was re-executed by the exception handler,
        // and otherwise exception is null.
        var exception = HttpContext.Features.Get<IExceptionHandlerFeature>()?.Error;
        // Each validation failure is mapped one-to-one into an ErrorDetails, so three failures
        // yield three entries.
        if (exception is ValidationException validationException)
        {
            var errors = new ValidationError(validationException.Errors.Select(failure => new ErrorDetails(failure.ErrorCode, failure.ErrorMessage, failure.PropertyName)).ToList());
            _logger.LogSecurityError("Error while validating request", RequestResults.ClientError, "", "", exception);
            return new BadRequestObjectResult(new ValidationErrorResponse(errors));
        }

        // The exception's own message is not put in the response; the client sees only this fixed
        // text.
        var error = new Error(ErrorCodes.UnexpectedError, "The service is unable to fulfill the request at this time.", null);
        _logger.LogSecurityError("Unexpected Error on request processing", RequestResults.ClientError, "", "", exception);
        return StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponse(error));
    }
}
