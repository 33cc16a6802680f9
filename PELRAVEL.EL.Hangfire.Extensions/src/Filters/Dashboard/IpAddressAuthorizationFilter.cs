/*
 * Admits Hangfire dashboard requests by client address. The resolver supplies the remote address
 * and the user-id cookie, and a cached verdict for that pair is returned if one exists. Otherwise
 * the IP validator decides, and its verdict is cached for an hour and logged. Exceptions anywhere
 * in the check are logged and become a denial.
 */
using System;
using Hangfire.Annotations;
using Hangfire.Dashboard;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard.Utils;
using PELRAVEL.EL.Hangfire.Extensions.Validators;
using PELRAVEL.EL.Logger.Extensions;
using Enums = PELRAVEL.EL.Logger.Extensions.Enums;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard;

/// <summary>
/// This authorization filter component suppose to allow authorized clients to the Hangfire dashboard only. There is a whitelist available of IP addresses
/// where external clients are allowed to connect from. If the client will make the request from another source it will be denied.
/// </summary>
internal class IpAddressAuthorizationFilter : IDashboardAuthorizationFilter
{
    private readonly IMemoryCache _cache;
    private readonly IRemoteIpValidator _remoteIpValidator;
    private readonly IAuthorizationDataResolver _authorizationDataResolver;
    private readonly ILogger<IpAddressAuthorizationFilter> _logger;

    public IpAddressAuthorizationFilter(
        IMemoryCache memoryCache,
        IRemoteIpValidator remoteIpVerifier,
        IAuthorizationDataResolver authorizationDataResolver,
        ILogger<IpAddressAuthorizationFilter> logger)
    {
        _cache = memoryCache;
        _remoteIpValidator = remoteIpVerifier;
        _authorizationDataResolver = authorizationDataResolver;
        _logger = logger;
    }

    /// <summary>
    /// Hangfire calls this for each dashboard request; the wrapper stops an exception from escaping
    /// into the dashboard pipeline and returns false instead.
    /// </summary>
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
        // Without an address there is nothing to validate or to key the cache on, so the request
        // is denied before any lookup.
        if (remoteIpAddress == null)
        {
            _logger.LogSecurityWarning(
                "Remote IP address is missing",
                Enums.RequestResults.AccessDenied);

            return false;
        }

        // The key joins the address and, when present, the cookie value, prefixed with this file's
        // name, e.g. HF:IpAddressAuthorizationFilter:<ip>:<userId>; requests without the cookie
        // share one entry per address.
        var cacheKey = CacheHelper.GetCacheKey(remoteIpAddress.ToString(), userId);

        if (_cache.TryGetValue(cacheKey, out bool isRemoteIpAuthorized))
        {
            return isRemoteIpAuthorized;
        }

        isRemoteIpAuthorized = _remoteIpValidator.IsRemoteIpAddressAllowed(remoteIpAddress);

        // The expiry is absolute, one hour from now. Denials are stored too, so a blocked address
        // and cookie pair is not re-validated until its entry lapses.
        _cache.Set(cacheKey, isRemoteIpAuthorized, DateTimeOffset.UtcNow.AddHours(1));

        // Only cache misses reach this log, so repeated requests within the hour leave no entry.
        LogAuthorizationResult(isRemoteIpAuthorized, remoteIpAddress.ToString());

        return isRemoteIpAuthorized;
    }

    private void LogAuthorizationResult(bool isAuthorized, string remoteIp)
    {
        if (isAuthorized)
        {
            _logger.LogSecurityInformation(
                "Ip: {srcIP} is allowed",
                Enums.RequestResults.Success,
                "",
                "",
                null,
                remoteIp);
        }
        else
        {
            _logger.LogSecurityWarning(
                "Ip: {srcIP} is not allowed",
                Enums.RequestResults.AccessDenied,
                "",
                "",
                null,
                remoteIp);
        }
    }
}
