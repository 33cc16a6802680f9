/*
 * Wires three independent authentication methods and an IP authorization filter into the service
 * container: Entra ID bearer tokens with a scope policy, client certificates checked against
 * caller-supplied roots, and a single API key. Each public method stands alone and can be called
 * in any order, since each adds its own scheme to the shared authentication builder. The
 * certificate path wraps the caller's event handlers so that the caller's logic runs before the
 * shared success and failure events.
 */
using PELRAVEL.EL.ServiceCore.AccessControl.Authentication.ApiKey;
using PELRAVEL.EL.ServiceCore.AccessControl.Authentication.Authenticators;
using PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Authorizators;
using PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Filters;
using PELRAVEL.EL.ServiceCore.Events;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Identity.Web;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace PELRAVEL.EL.ServiceCore.Extensions;

public static class AuthExtension
{
    public static IServiceCollection AddTokenAuthentication(
        this IServiceCollection services,
        IConfiguration configuration,
        List<string> requiredScopesConfigurationKeys)
    {
        // Binds the "AzureAd" section twice: once into the JWT bearer options and once into the
        // identity options. Setting Events afterwards replaces the events object, so the token
        // failure handler is the one in effect.
        services.AddAuthentication().AddMicrosoftIdentityWebApi(
            options =>
            {
                configuration.Bind("AzureAd", options);
                var jwtBearerEvents = new JwtBearerEvents
                {
                    OnAuthenticationFailed = AuthenticationFailedEvents.AuthenticationTokenFailedEvent
                };
                options.Events = jwtBearerEvents;
            },
            identifyOptions => configuration.Bind("AzureAd", identifyOptions));

        return services.AddAuthorization(options =>
        {
            // Produces one requirement per configuration key, and a policy passes only when all of
            // them pass. With an empty list, the policy only asks for an authenticated bearer
            // user.
            var requirements = requiredScopesConfigurationKeys.Select(key => new ScopeAuthorizationRequirement()
            {
                RequiredScopesConfigurationKey = key
            }).ToArray();

            // Controllers opt in by naming this policy; other endpoints are not affected by the
            // scope checks.
            options.AddPolicy("policy", builder =>
            {
                RequireAuthenticatedBearerUser(builder)
                    .AddRequirements(requirements
                    ).Build();
            });
        });
    }

    public static IServiceCollection AddCertificateAuthentication(this IServiceCollection services,
        string trustedChain, CertificateAuthenticationEvents? events = null)
    {
        // The chain is a comma-separated list of base64 DER certificates, so "A,B" yields two
        // roots. Bad base64 throws a FormatException here, at registration, not on a request.
        var caParts = trustedChain.Split(",");
        var certificateAuthorities = caParts.Select(Convert.FromBase64String).Select(x => new X509Certificate2(x))
            .ToArray();

        // A fresh events object has handlers that complete at once, so the wrapping below can
        // always await the caller's handler.
        if (events == null)
        {
            events = new CertificateAuthenticationEvents();
        }

        // The caller's handlers run first and are awaited; the expiry check, which accepts the
        // certificate, runs only when the caller's handler has not refused or set aside the request.
        var certificateValidated = events.OnCertificateValidated;
        events.OnCertificateValidated = async context =>
        {
            await certificateValidated(context);
            if (context.Result == null || context.Result.Succeeded)
            {
                await AuthenticationSucceededEvents.AuthenticationCertificateValidatedEvent(context);
            }
        };
        var authenticationFailed = events.OnAuthenticationFailed;
        // Both failure handlers always run, the caller's first, whatever the caller's handler did.
        events.OnAuthenticationFailed = async context =>
        {
            await authenticationFailed(context);
            await AuthenticationFailedEvents.AuthenticationCertificateFailedEvent(context);
        };

        services.AddAuthentication()
            .AddCertificate(options =>
            {
                options.RevocationMode = X509RevocationMode.NoCheck;
                // Chains are built only up to the supplied certificates, not the machine store, so
                // a client certificate must chain to one of them.
                options.ChainTrustValidationMode = X509ChainTrustMode.CustomRootTrust;
                options.CustomTrustStore.AddRange(certificateAuthorities);
                options.Events = events;
            });

        return services.AddAuthorization();
    }

    /// <summary>
    /// Returns the authentication builder rather than the collection, so the caller can chain
    /// further schemes.
    /// </summary>
    public static AuthenticationBuilder AddApiKeyAuthentication(this IServiceCollection services, string apiKey)
    {
        if (string.IsNullOrEmpty(apiKey))
        {
            throw new ArgumentException("Api key parameter is missing.", nameof(apiKey));
        }

        // The length is counted in characters: a 31-character key throws, and a 32-character key
        // is accepted.
        if (apiKey.Length < 32)
        {
            throw new ArgumentException("Api key parameter must be at least 32 characters long.", nameof(apiKey));
        }

        // TryAdd keeps any authenticator the application has already registered.
        services.TryAddSingleton<IAllowAnonymousAuthenticator, AllowAnonymousAuthenticator>();

        return services.AddAuthentication()
            .AddScheme<ApiKeyAuthenticationSchemeOptions, ApiKeyAuthenticationHandler>(
                ApiKeyAuthenticationDefaults.AuthenticationScheme,
                options => options.ApiKey = apiKey
            );
    }

    public static IServiceCollection AddIpAddressAuthorization(this IServiceCollection services,
        string allowedIpAddresses)
    {
        if (string.IsNullOrEmpty(allowedIpAddresses))
        {
            throw new ArgumentException("Ip addresses parameter is missing.", allowedIpAddresses);
        }

        if (!Regex.IsMatch(allowedIpAddresses, @"^[0-9\.\/\;\:]{1,500}$", RegexOptions.None,
                TimeSpan.FromMilliseconds(100)))
        {
            throw new ArgumentException("Invalid ip addresses parameter.", allowedIpAddresses);
        }

        // Add, not TryAdd: in either call order, this instance is the one resolved, because the
        // Swagger registration uses TryAdd.
        services.AddSingleton<IRemoteIpAddressAuthorizator>(_ => new RemoteIpAddressAuthorizator(allowedIpAddresses));
        services.AddSingleton<IpAddressAuthorizationFilter>();

        return services;
    }

    /// <summary>
    /// Limits the policy to the default "Bearer" scheme, so certificate or API-key identities don't
    /// satisfy it.
    /// </summary>
    internal static AuthorizationPolicyBuilder RequireAuthenticatedBearerUser(AuthorizationPolicyBuilder authorizationPolicyBuilder)
        => authorizationPolicyBuilder.RequireAuthenticatedUser().AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme);
}
