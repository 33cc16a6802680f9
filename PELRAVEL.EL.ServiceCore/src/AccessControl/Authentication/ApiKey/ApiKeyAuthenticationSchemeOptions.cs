/*
 * Scheme options that hold the expected API key value read by the handler.
 */
using Microsoft.AspNetCore.Authentication;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authentication.ApiKey;

internal class ApiKeyAuthenticationSchemeOptions : AuthenticationSchemeOptions
{
    internal string ApiKey { get; set; } = string.Empty;
}
