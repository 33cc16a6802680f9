/*
 * Composes every service the encrypted-content API needs by reading configuration and calling the
 * registration helpers in sequence. It sets up Swagger, the MediatR pipeline, validation, mapping,
 * the EMAPI client, feature flags, serialization, zip reading, cryptography and certificate
 * authentication, then header propagation, HTTP logging, two request middlewares and the key
 * services. The key-rotation manager registered here is the type the recurring Hangfire job
 * resolves when it runs.
 */
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HeaderPropagation;
using Microsoft.AspNetCore.HttpLogging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using PELRAVEL.DM.EncryptedContentManagement.Context.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Validation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Configurations;
using PELRAVEL.EL.EncryptedContentManagement.Application.Factories;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CreateRecordingEvent;
using PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Factories;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Cryptography.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.FileCompression.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Serialization.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.AutoMapper.Profiles;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.OperationFilters;
using PELRAVEL.EL.ServiceCore.Configuration;
using PELRAVEL.EL.ServiceCore.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using SyriRio.FeatureToggle;

namespace PELRAVEL.EL.EncryptedContentManagement.Common.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollectionExtensions
    {
        private static readonly string ServiceName = "EncryptedContentManagement";

        public static IServiceCollection AddServices(this IServiceCollection services, IConfiguration configuration)
        {
            // HeaderOperationFilter is added to Swagger's setup; the allowed networks come from
            // Security:SwaggerAllowedNetworks.
            services.InitializeSwagger(ServiceName, new Version(1, 0), new SwaggerConfiguration
            {
                AdditionalConfigSetUp = o => o.OperationFilter<HeaderOperationFilter>(),
                AllowedNetworks = configuration.GetValue<string>("Security:SwaggerAllowedNetworks"),
                IsNewtonsoftJsonUsed = true,
            });

            services.AddMediator();
            services.AddValidators();
            services.AddMapper();
            services.AddEmapi(configuration);
            // Binding returns null when the LaunchDarklySettings section is absent.
            var launchDarklySettings = configuration.GetSection("LaunchDarklySettings").Get<LaunchDarklySettings>();
            services.AddFeatureFlagClient(launchDarklySettings);
            services.AddSerialization();
            services.AddZipReader();
            services.AddCryptography(configuration);
            services.AddRequestContext();
            // A missing Security:CertificateAuthorities value makes AddEcmAuthentication throw
            // here, stopping startup.
            services.AddEcmAuthentication(configuration.GetValue<string>("Security:CertificateAuthorities"));

            services.AddHeaderPropagation(options =>
            {
                // The device serial header is copied from the incoming request onto outgoing
                // HttpClient calls that take part in header propagation.
                options.Headers.Add("X-WG-Device-SN");
            });

            services.AddHttpLogging(x =>
            {
                // Only the request line, scheme and response status are logged; no headers or
                // bodies are recorded.
                x.LoggingFields = HttpLoggingFields.RequestPath
                                  | HttpLoggingFields.RequestProtocol
                                  | HttpLoggingFields.RequestMethod
                                  | HttpLoggingFields.RequestScheme
                                  | HttpLoggingFields.ResponseStatusCode;
            });

            // Both middlewares are put in the container as scoped services, so a resolved instance
            // lasts for a single request.
            services.AddScoped<RequestContextPropagationMiddleware>();
            services.AddScoped<LogContextEnrichmentMiddleware>();

            services.AddTransient<IDvrKeyFactory, DvrKeyFactory>();
            services.AddScoped<IElKeyResolver, ElKeyResolver>();
            // Scoped, so each Hangfire job run or request gets its own rotation manager and key
            // resolver.
            services.AddScoped<IElKeyRotationManager, ElKeyRotationManager>();

            return services;
        }
    }
}
