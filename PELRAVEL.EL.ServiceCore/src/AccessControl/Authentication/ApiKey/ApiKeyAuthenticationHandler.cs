/*
 * Authenticates a request by an API key header unless the endpoint allows anonymous access. The
 * handler first asks IAllowAnonymousAuthenticator whether the endpoint allows anonymous access,
 * and only if it does not does it compare the X-API-Key header with the configured ApiKey option.
 * Either way of passing yields the same claim-less principal. On failure, the reason is passed to
 * SetSecurityException, and the handler then fails with the exception from GetSecurityException.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using PELRAVEL.EL.Logger.Http.Extensions;
using PELRAVEL.EL.ServiceCore.AccessControl.Authentication.Authenticators;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authentication.ApiKey;

internal class ApiKeyAuthenticationHandler : AuthenticationHandler<ApiKeyAuthenticationSchemeOptions>
{
    private readonly IAllowAnonymousAuthenticator _allowAnonymousAuthenticator;

    public ApiKeyAuthenticationHandler(
        IOptionsMonitor<ApiKeyAuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        IAllowAnonymousAuthenticator allowAnonymousAuthenticator)
        : base(options, logger, encoder)
    {
        _allowAnonymousAuthenticator = allowAnonymousAuthenticator;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // The short-circuit means anonymous endpoints never read the header and never record a
        // failure reason.
        if (_allowAnonymousAuthenticator.IsAllowed(Context) || IsApiKeyAuthenticated())
        {
            // Giving the scheme name as the authentication type makes IsAuthenticated true even
            // though the identity has no claims.
            var claimsIdentity = new ClaimsIdentity(null, Scheme.Name);
            var claimsPrincipal = new ClaimsPrincipal(claimsIdentity);
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(claimsPrincipal, Scheme.Name)));
        }

        // IsApiKeyAuthenticated passes its reason to SetSecurityException before returning false,
        // and this line fails with whatever GetSecurityException returns for the context.
        return Task.FromResult(AuthenticateResult.Fail(Context.GetSecurityException()));
    }

    private bool IsApiKeyAuthenticated()
    {
        if (!Context.Request.Headers.TryGetValue(ApiKeyAuthenticationDefaults.HeaderName, out var apiKey))
        {
            Context.SetSecurityException(new System.Exception("X-API-Key header is missing."));
            return false;
        }

        // The header value is compared exactly with Options.ApiKey, so the key's case and any
        // whitespace must match.
        var result = apiKey == Options.ApiKey;
        if (!result)
        {
            Context.SetSecurityException(new System.Exception("X-API-Key header failed validation."));
        }

        return result;
    }
}
