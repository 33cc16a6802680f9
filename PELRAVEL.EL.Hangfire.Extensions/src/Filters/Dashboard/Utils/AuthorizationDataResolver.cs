/*
 * Pulls the inputs the dashboard filters decide on out of the HTTP request: the remote address, a
 * user-id cookie and a one-time-code query parameter, whose names default to userid and otp.
 */
using System.Net;
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard.Utils;

internal class AuthorizationDataResolver : IAuthorizationDataResolver
{
    private readonly string _userIdCookieName;
    private readonly string _otpQueryParameterName;

    public AuthorizationDataResolver(string userIdCookieName = "userid", string otpQueryParameterName = "otp")
    {
        _userIdCookieName = userIdCookieName;
        _otpQueryParameterName = otpQueryParameterName;
    }
    public IPAddress? GetIpAddress(HttpContext? context)
    {
        var ipAddress = context?.Connection.RemoteIpAddress;

        if (ipAddress == null)
        {
            return null;
        }

        // Turns ::ffff:a.b.c.d into a.b.c.d, so validators and cache keys see one form of an IPv4
        // client's address.
        if (ipAddress.IsIPv4MappedToIPv6)
        {
            ipAddress = ipAddress.MapToIPv4();
        }

        return ipAddress;
    }
    public string? GetUserId(HttpContext context)
    {
        if (context.Request.Cookies.TryGetValue(_userIdCookieName, out var userId))
        {
            return userId;
        }

        return null;
    }
    public string? GetOtpCode(HttpContext context)
    {
        if (context.Request.Query.TryGetValue(_otpQueryParameterName, out var otp))
        {
            // A repeated parameter yields its values joined with commas.
            return otp.ToString();
        }
        return null;
    }
}
