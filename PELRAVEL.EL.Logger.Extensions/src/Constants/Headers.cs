/*
 * Header name constants for the agency, correlation, device serial number, user agent and user id
 * values.
 */
namespace PELRAVEL.EL.Logger.Extensions.Constants;

public static class Headers
{
    public const string AgencyIdKey = "X-WG-Tenant-Id";
    public const string CorrelationIdKey = "x-pelravel-correlation-id";
    public const string DeviceSerialNumberKey = "X-WG-Device-SN";
    public const string UserAgent = "X-WG-User-Agent";
    public const string UserIdHeader = "X-WG-User-Id";
}
