/*
 * Grants Hangfire dashboard access to a client that presents a valid one-time code in the query
 * string. The remote address and the user-id cookie form a cache key. A cached success lets the
 * same address and cookie through for an hour without a code. On a miss, the code is read through
 * the resolver and passed to the TOTP validator. Only successes are cached, so every failed or
 * code-less request is checked again. Exceptions are logged and treated as a denial.
 */
using Hangfire.Annotations;
using Hangfire.Dashboard;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard.Utils;
using PELRAVEL.EL.Hangfire.Extensions.Validators;
using PELRAVEL.EL.Logger.Extensions;
using Enums = PELRAVEL.EL.Logger.Extensions.Enums;
using System;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard;

/// <summary>
/// This authorization filter component suppose to allow authorized clients to the Hangfire dashboard only. A client must sent a request
/// with OTP code in Query parameters.
/// </summary>
internal class TotpAuthorizationFilter : IDashboardAuthorizationFilter
{
    private readonly IMemoryCache _cache;
    private readonly ITotpValidator _totpValidator;
    private readonly IAuthorizationDataResolver _authorizationDataResolver;
    private readonly ILogger<TotpAuthorizationFilter> _logger;

    public TotpAuthorizationFilter(
        IMemoryCache memoryCache,
        ITotpValidator totpValidator,
        IAuthorizationDataResolver authorizationDataResolver,
        ILogger<TotpAuthorizationFilter> logger)
    {
        _cache = memoryCache;
        _totpValidator = totpValidator;
        _authorizationDataResolver = authorizationDataResolver;
        _logger = logger;
    }

    public bool Authorize([NotNull] DashboardContext context)
    {
        try
        {
            return AuthorizeRequest(context);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Encountered problem during dashboard context authorization");
            return false;
        }
    }

    private bool AuthorizeRequest(DashboardContext context)
    {
        var httpContext = context.GetHttpContext();
        var remoteIpAddress = _authorizationDataResolver.GetIpAddress(httpContext);
        var userId = _authorizationDataResolver.GetUserId(httpContext);
        // A missing address denies at once, before the code is even read.
        if (remoteIpAddress == null)
        {
            _logger.LogSecurityWarning(
                "Remote IP address is missing",
                Enums.RequestResults.AccessDenied);

            return false;
        }

        var remoteIp = remoteIpAddress.ToString();

        var cacheKey = CacheHelper.GetCacheKey(remoteIp, userId);

        // This class stores only true under its keys, so a hit means an earlier success from this
        // address and cookie within the hour.
        if (_cache.TryGetValue(cacheKey, out bool hasSuccessfulAuthorizationBeenDone))
        {
            return hasSuccessfulAuthorizationBeenDone;
        }

        var isAuthorized = HandleTotpCheck(httpContext);

        if (isAuthorized)
        {
            _cache.Set(cacheKey, true, DateTime.Now.AddHours(1));
        }

        LogAuthorizationResult(isAuthorized, remoteIp, userId);

        return isAuthorized;
    }

    private bool HandleTotpCheck(HttpContext httpContext)
    {
        var otpCode = _authorizationDataResolver.GetOtpCode(httpContext);

        // A missing otp parameter fails without calling the validator; an empty value is still
        // passed on.
        return otpCode != null && _totpValidator.Validate(otpCode);
    }

    private void LogAuthorizationResult(bool isAuthorized, string remoteIp, string? userId)
    {
        if (isAuthorized)
        {
            // Only four characters of the cookie value reach the log, those at indexes 9 to 12,
            // and only for values longer than 14; a shorter or null value is replaced by a fixed
            // message.
            var sanitizedUserId = userId is not null && userId.Length > 14
                ? userId.Substring(9, 4)
                : "Too short user Id to display";

            _logger.LogSecurityInformation(
                "OTP code validation succeeded. Ip: " + remoteIp + " is authorized. User: " + sanitizedUserId,
                Enums.RequestResults.Success);
        }
        else
        {
            // Failures record the server's UTC clock, the input a time-based code depends on.
            _logger.LogSecurityWarning(
                $"OTP code validation failed. Ip: {remoteIp} is not authorized. Current time: {DateTime.UtcNow}",
                Enums.RequestResults.AccessDenied);
        }
    }
}
