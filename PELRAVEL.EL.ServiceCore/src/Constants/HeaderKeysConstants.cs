/*
 * Header names shared across the service. TenantHeader holds the same name that
 * HeadersAuthorizationFilter checks as a literal.
 */
namespace PELRAVEL.EL.ServiceCore.Constants;

public static class HeaderKeysConstants
{
    public const string AgencyHeaderKey = "x-pelravel-on-behalf-agency";

    public const string CorrelationIdKey = "x-pelravel-correlation-id";

    public const string TenantHeader = "X-WG-Tenant-Id";
    public const string ContinuationHeader = "x-pelravel-continuation";
}
