/*
 * Holds the startup registrations: the MediatR pipeline with logging and validation,
 * FluentValidation, AutoMapper profiles, client-certificate authentication with a Hangfire policy,
 * the feature-flag client, and forwarding of a client certificate and headers set by a proxy. Each
 * method returns the collection it was given, so calls can be chained.
 * ServiceCollectionExtensions.AddServices calls the first five of these.
 */
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RalroMex.DeviceManagement.ESM.Application.Behaviours.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.AutoMapper.Profiles;
using PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Validation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Configurations;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CreateRecordingEvent;
using PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.AutoMapper.Profiles;
using PELRAVEL.EL.ServiceCore.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using SyriRio.FeatureToggle;

namespace PELRAVEL.EL.EncryptedContentManagement.Common.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class DependencyRegistrationExtensions
    {
        public static IServiceCollection AddMediator(this IServiceCollection services)
        {
            // Handlers are discovered by scanning the assembly that holds
            // CreateRecordingEventCommand, so a handler in another assembly is not found.
            services.AddMediatR(cfg => cfg.RegisterServicesFromAssemblyContaining<CreateRecordingEventCommand>());

            // Behaviours run in registration order: command logging wraps query logging, which
            // wraps validation, which wraps the handler, so a failed validation is still seen by
            // both logging behaviours.
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(CommandLoggingBehaviour<,>));
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(QueryLoggingBehaviour<,>));
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(ValidationBehaviour<,>));
            // Chooses the log level from the exception: an EmapiClientException with status 503
            // maps to Error, one with 404 maps to Warning, and any other exception type maps to
            // Warning.
            services.AddTransient<ResolveLogLevel>(
                p => exception => exception is EmapiClientException emapiClientException && (int)emapiClientException.StatusCode >= 500
                    ? LogLevel.Error
                    : LogLevel.Warning);

            return services;
        }

        public static IServiceCollection AddValidators(this IServiceCollection services)
        {
            services.AddValidatorsFromAssemblyContaining<CreateRecordingEventCommandValidator>();
            // This is a process-wide setting, so every rule in every validator stops at its first
            // failing check and reports at most one error per rule.
            ValidatorOptions.Global.DefaultRuleLevelCascadeMode = CascadeMode.Stop;
            return services;
        }

        public static IServiceCollection AddMapper(this IServiceCollection services)
        {
            services.AddAutoMapper(
                typeof(DtoToResponseProfile),
                typeof(EntityToDtoProfile),
                typeof(EntityToRequestProfile),
                typeof(ResponseToDtoProfile),
                typeof(CommandToEntityProfile)
            );
            return services;
        }

        /// <summary>
        /// Fails fast with ArgumentException when the certificate-authorities string is null or
        /// empty, so the host cannot start without it.
        /// </summary>
        public static IServiceCollection AddEcmAuthentication(this IServiceCollection services, string base64CertificateAuthorities)
        {
            if (string.IsNullOrEmpty(base64CertificateAuthorities))
            {
                throw new ArgumentException("Missing certificate authorities section in configuration");
            }

            var certificateAuthenticationEvents = new CertificateAuthenticationEvents
            {
                OnCertificateValidated = context =>
                {
                    // Dashboard requests under /hangfire skip the tenant header check and succeed
                    // once the certificate is valid.
                    if (context.Request.Path.ToString().StartsWith("/hangfire"))
                    {
                        context.Success();

                        return Task.CompletedTask;
                    }

                    // Only the header's presence is checked; its value, even an empty one, is not
                    // inspected.
                    if (!context.HttpContext.Request.Headers.TryGetValue("X-WG-Tenant-Id", out _))
                    {
                        context.Fail("Agency id header not set.");

                        return Task.CompletedTask;
                    }

                    context.Success();

                    return Task.CompletedTask;
                }
            };

            services.AddCertificateAuthentication(base64CertificateAuthorities, certificateAuthenticationEvents);

            services.AddAuthorization(options =>
            {
                // The "Hangfire" policy accepts only users authenticated by the certificate
                // scheme.
                options.AddPolicy("Hangfire", builder =>
                {
                    builder.AddAuthenticationSchemes(CertificateAuthenticationDefaults.AuthenticationScheme)
                            .RequireAuthenticatedUser();
                });
            });

            return services;
        }

        public static IServiceCollection AddFeatureFlagClient(this IServiceCollection services, LaunchDarklySettings launchDarklySettings)
        {
            IFeatureFlagClientFactory featureFlagClientFactory;

            // A null, empty or whitespace SDK key selects the local client factory instead of
            // LaunchDarkly.
            if (!string.IsNullOrWhiteSpace(launchDarklySettings.SdkKey))
            {
                featureFlagClientFactory = new LaunchDarklyFeatureFlagClientFactory(launchDarklySettings.SdkKey);
            }
            else
            {
                featureFlagClientFactory = new NullLocalFeatureFlagClientFactory();
            }

            // The client is built once, right here, and that single instance is shared for the
            // life of the container.
            services.AddSingleton<IFeatureFlagClient>(featureFlagClientFactory.CreateClient(launchDarklySettings.UseLatestClientVersion, launchDarklySettings.RelayProxy));

            services.AddSingleton<IFeatureManager, FeatureManager>();

            return services;
        }

        public static IServiceCollection AddOnPremCertificateForwarding(this IServiceCollection services)
        {
            services.AddCertificateForwarding(options =>
            {
                options.CertificateHeader = "X-Forwarded-Tls-Client-Cert";
                options.HeaderConverter = (headerValue) =>
                {
                    // The header is URL-unescaped, split on commas, and only the first entry is
                    // base64-decoded; for "abc%3D,def" the text becomes "abc=,def" and only "abc="
                    // is decoded. Text that is not valid base64 makes Convert.FromBase64String
                    // throw.
                    return new X509Certificate2(Convert.FromBase64String(Uri.UnescapeDataString(headerValue).Split(",")[0]));
                };
            });

            return services;
        }

        public static IServiceCollection AddOnPremHeaderForwarding(this IServiceCollection services)
        {
            services.Configure<ForwardedHeadersOptions>(options =>
            {
                // Only the client address and scheme are taken from forwarded headers; the Host
                // header is left as received.
                options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto;
                // Clearing both lists removes the default loopback-only restriction, so forwarded
                // headers are honoured from any sending address.
                options.KnownNetworks.Clear();
                options.KnownProxies.Clear();
            });

            return services;
        }
    }
}
