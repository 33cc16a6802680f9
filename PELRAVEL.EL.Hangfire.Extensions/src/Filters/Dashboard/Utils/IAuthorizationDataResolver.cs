/*
 * Abstracts how the dashboard filters read the address, user id and one-time code from a request.
 */
using System.Net;
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard.Utils;

public interface IAuthorizationDataResolver
{
    IPAddress? GetIpAddress(HttpContext? context);
    string? GetUserId(HttpContext context);
    string? GetOtpCode(HttpContext context);
}
