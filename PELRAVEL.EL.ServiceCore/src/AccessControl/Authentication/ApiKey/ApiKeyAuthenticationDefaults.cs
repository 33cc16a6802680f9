/*
 * Holds the scheme name and the request header name for API key authentication.
 */
namespace PELRAVEL.EL.ServiceCore.AccessControl.Authentication.ApiKey;

public static class ApiKeyAuthenticationDefaults
{
    public const string AuthenticationScheme = "ApiKey";

    internal const string HeaderName = "X-API-Key";
}
