/*
 * Adds 401 and 403 response entries with fixed HTML-formatted descriptions to each operation whose
 * controller class or action method carries an Authorize attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace PELRAVEL.EL.ServiceCore.SwaggerConfiguration
{
    internal class AuthorizeOperationFilter : IOperationFilter
    {
        private const string Status401Description =
            "<b>Unauthorized</b> - Request has not been completed because it lacks valid authentication credentials for the requested resource.";

        private const string Status403Description =
            "<b>Forbidden</b> - Client is not authorized to perform the requested operation or is not authorized to access the requested resource.";

        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            // Precondition: the action descriptor must be a ControllerActionDescriptor, since any
            // other kind makes this cast throw.
            var controllerActionDescriptor = (ControllerActionDescriptor) context.ApiDescription.ActionDescriptor;

            // Only Authorize attributes are counted. AllowAnonymous is not consulted, so an
            // anonymous action on an authorized controller still gets both responses.
            var hasAuthorize = controllerActionDescriptor.ControllerTypeInfo.GetCustomAttributes<AuthorizeAttribute>().Concat(controllerActionDescriptor.MethodInfo.GetCustomAttributes<AuthorizeAttribute>()).Any();

            if (hasAuthorize)
            {
                // TryAdd leaves any 401 or 403 entry that is already documented in place.
                operation.Responses.TryAdd(((int) HttpStatusCode.Unauthorized).ToString(), new OpenApiResponse {Description = Status401Description});
                operation.Responses.TryAdd(((int) HttpStatusCode.Forbidden).ToString(), new OpenApiResponse {Description = Status403Description});
            }
        }
    }
}
