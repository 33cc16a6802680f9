/*
 * Adds a required X-API-Key string header to the OpenAPI operation of actions whose Authorize
 * attributes name "ApiKey" as their schemes. No header is added when any AllowAnonymous attribute
 * is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace PELRAVEL.EL.ServiceCore.SwaggerConfiguration
{
    internal class AddApiKeyHeaderOperationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            var allowAnonymousAttributes = GetAttributes<AllowAnonymousAttribute>(context);
            var authorizeAttributes = GetAttributes<AuthorizeAttribute>(context);
            // All is true for an empty sequence, so actions without Authorize attributes are
            // skipped. The scheme check is an exact string comparison, so a value like
            // "ApiKey,Bearer" does not qualify.
            if (allowAnonymousAttributes.Length != 0 || authorizeAttributes.All(a => a.AuthenticationSchemes != "ApiKey"))
            {
                return;
            }

            // Operations with no parameters may have a null list, so one is created before adding.
            operation.Parameters ??= new List<OpenApiParameter>();
            operation.Parameters.Add(new OpenApiParameter
            {
                Name = "X-API-Key",
                In = ParameterLocation.Header,
                Required = true,
                Schema = new OpenApiSchema
                {
                    Type = "string"
                }
            });
        }

        private static T[] GetAttributes<T>(OperationFilterContext context) => context.ApiDescription.CustomAttributes().OfType<T>().ToArray();
    }
}
