/*
 * Rejects a request with 403 unless the X-WG-Tenant-Id header is present and parses as a GUID,
 * recording the reason through SetSecurityException.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using PELRAVEL.EL.Logger.Http.Extensions;
using System;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Filters;

public class HeadersAuthorizationFilter : IAuthorizationFilter
{
    public void OnAuthorization(AuthorizationFilterContext context)
    {
        if (!context.HttpContext.Request.Headers.TryGetValue("X-WG-Tenant-Id", out var agencyId))
        {
            // Setting Result stops the MVC pipeline before the action runs.
            context.Result = new ContentResult { StatusCode = 403 };
            context.HttpContext.SetSecurityException(new Exception("X-WG-Tenant-Id header is missing."));
        }
        else
        {
            // Multiple header values are joined with commas by ToString, so they fail to parse as
            // a GUID.
            if (!ValidateGuid(agencyId.ToString()))
            {
                context.Result = new ContentResult { StatusCode = 403 };
                context.HttpContext.SetSecurityException(new Exception("X-WG-Tenant-Id header failed validation."));
            }
        }
    }

    private static bool ValidateGuid(string agencyId)
    {
        return Guid.TryParse(agencyId, out _);
    }
}
