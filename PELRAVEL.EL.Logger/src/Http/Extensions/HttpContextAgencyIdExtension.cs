/*
 * Reads the tenant identifier stored in HttpContext.Items; a null context or a missing entry
 * yields null.
 */
namespace PELRAVEL.EL.Logger.Http.Extensions;

using Microsoft.AspNetCore.Http;

public static class HttpContextAgencyIdExtension
{
    public static string? GetAgencyId(this HttpContext? context)
    {
        object? agencyId = null;
        context?.Items.TryGetValue("X-WG-Tenant-Id", out agencyId);
        return agencyId?.ToString();
    }
}
