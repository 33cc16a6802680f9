/*
 * Resolves the current user id from three sources in order: an HttpContext.Items entry, then the
 * UPN claim, then the request header.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System.Security.Claims;

namespace PELRAVEL.EL.Logger.Http.Extensions;

public static class HttpContextUserIdExtension
{
    public static string GetUserId(this HttpContext context)
    {
        var httpContextSetUserId = context.Items.TryGetValue("X-WG-User-Id", out var userId);

        // A present Items entry wins even if its value is null; the claim and the header are then
        // not checked.
        if (httpContextSetUserId)
            return userId?.ToString();

        var userIdFromClaim = context.User?.FindFirstValue(ClaimTypes.Upn);
        if (!string.IsNullOrEmpty(userIdFromClaim))
            return userIdFromClaim;

        context.Request.Headers.TryGetValue("X-WG-User-Id", out StringValues userHeader);

        // StringValues converts to null when the header is absent and to a comma-joined string
        // when it repeats.
        return userHeader;
    }
}
