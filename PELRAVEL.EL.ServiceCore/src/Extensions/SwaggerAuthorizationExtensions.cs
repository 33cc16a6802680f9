/*
 * Adds the Swagger authorization middleware to the pipeline, used by Swagger setup when
 * authorization is enabled.
 */
using PELRAVEL.EL.ServiceCore.Middleware;
using Microsoft.AspNetCore.Builder;

namespace PELRAVEL.EL.ServiceCore.Extensions;

internal static class SwaggerAuthorizationExtensions
{
    internal static IApplicationBuilder UseSwaggerAuthorization(this IApplicationBuilder builder)
        => builder.UseMiddleware<SwaggerAuthorizationMiddleware>();
}
