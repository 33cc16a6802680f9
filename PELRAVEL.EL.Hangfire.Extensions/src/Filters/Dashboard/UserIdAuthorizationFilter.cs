/*
 * Admits a dashboard request only when it carries a user-id cookie whose value is exactly 36
 * characters long. The value's content is not otherwise checked, and nothing is cached. A missing
 * cookie or a value of another length logs a warning and denies; any exception logs an error and
 * denies.
 */
using System;
using Hangfire.Annotations;
using Hangfire.Dashboard;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard.Utils;
using PELRAVEL.EL.Logger.Extensions;
using Enums = PELRAVEL.EL.Logger.Extensions.Enums;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard;

internal class UserIdAuthorizationFilter : IDashboardAuthorizationFilter
{
    /// <summary>
    /// 36 is the length of a GUID in its hyphenated text form, but any 36-character string passes.
    /// </summary>
    private const int RequiredUserIdLength = 36;
    private readonly IAuthorizationDataResolver _authorizationDataResolver;
    private readonly ILogger<UserIdAuthorizationFilter> _logger;

    public UserIdAuthorizationFilter(
        IAuthorizationDataResolver authorizationDataResolver,
        ILogger<UserIdAuthorizationFilter> logger)
    {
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
        var userId = _authorizationDataResolver.GetUserId(httpContext);

        if (userId == null)
        {
            _logger.LogSecurityWarning(
                "User Id is missing",
                Enums.RequestResults.AccessDenied
            );
            return false;
        }

        // An empty cookie value is not null, so it skips the branch above and fails here with
        // length 0.
        if (userId.Length != RequiredUserIdLength)
        {
            _logger.LogSecurityWarning(
                "Invalid user id",
                Enums.RequestResults.AccessDenied
            );
            return false;
        }

        return true;
    }
}
