/*
 * Rejects requests whose path contains "/swagger", in any case and at any position, with a
 * bodyless 403 unless the injected authorizator allows the caller. All other requests pass through
 * unchanged.
 */
using Microsoft.AspNetCore.Http;
using PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Authorizators;
using System;
using System.Threading.Tasks;

namespace PELRAVEL.EL.ServiceCore.Middleware;

internal class SwaggerAuthorizationMiddleware
{
    private readonly RequestDelegate _next;
    private readonly IRemoteIpAddressAuthorizator _remoteIpAddressAuthorizator;

    public SwaggerAuthorizationMiddleware(
        RequestDelegate next,
        IRemoteIpAddressAuthorizator remoteIpAddressAuthorizator)
    {
        _next = next;
        _remoteIpAddressAuthorizator = remoteIpAddressAuthorizator;
    }

    public async Task Invoke(HttpContext context)
    {
        var isSwaggerPath = context.Request.Path.ToString().Contains("/swagger", StringComparison.OrdinalIgnoreCase);
        // Returning without calling _next ends the pipeline here. This only protects Swagger if
        // the middleware runs ahead of whatever serves the Swagger pages.
        if (isSwaggerPath && !_remoteIpAddressAuthorizator.IsAllowed(context))
        {
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            return;
        }

        await _next(context);
    }
}
