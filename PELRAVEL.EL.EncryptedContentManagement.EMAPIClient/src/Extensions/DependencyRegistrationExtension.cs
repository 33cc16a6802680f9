/*
 * Registers the clients with dependency injection, reading settings from the "EmapiClientSettings"
 * configuration section. It builds two typed HttpClients, EmapiClient and
 * StateCapturesEmapiClient, on the same base URL with a five-minute timeout. Both get the same
 * pipeline: a client certificate over TLS 1.2, header propagation and a retry policy. Four
 * application interfaces are then mapped onto the EmapiClient instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Interfaces;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Models;
using Polly;
using Polly.Extensions.Http;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Extensions;

public static class DependencyRegistrationExtension
{
    public static IServiceCollection AddEmapi(this IServiceCollection services, IConfiguration configuration)
    {
        // The section must exist and hold ApiBaseUrl, because the client lambdas below build a Uri
        // from settings.ApiBaseUrl each time a client is created.
        var emapiSettingsSection = configuration.GetSection("EmapiClientSettings");
        var settings = emapiSettingsSection.Get<EmapiClientSettings>();

        services.AddSingleton<ICertificateManager, CertificateManager>();
        services.AddSingleton<IEmapiClientSettings>(settings);
        
        ConfigureClient(services.AddHttpClient<EmapiClient>(client =>
        {
            client.BaseAddress = new Uri(settings.ApiBaseUrl);
            client.Timeout = TimeSpan.FromMinutes(5);
        }));

        ConfigureClient(services.AddHttpClient<IStateCapturesClient, StateCapturesEmapiClient>(client =>
        {
            client.BaseAddress = new Uri(settings.ApiBaseUrl);
            client.Timeout = TimeSpan.FromMinutes(5);
        }));

        // Each of these four registrations resolves the typed EmapiClient from the container, so
        // those interfaces share its configured HttpClient pipeline.
        services.AddScoped<IRecordingEventsClient>(p => p.GetRequiredService<EmapiClient>());
        services.AddScoped<IConfigurationsClient>(p => p.GetRequiredService<EmapiClient>());
        services.AddScoped<IDevicesClient>(p => p.GetRequiredService<EmapiClient>());
        services.AddScoped<IStorageClient>(p => p.GetRequiredService<EmapiClient>());

        return services;
    }

    /// <summary>
    /// Applied to both typed clients, so they share certificate, TLS and retry behaviour.
    /// </summary>
    private static IHttpClientBuilder ConfigureClient(this IHttpClientBuilder builder)
    {
        return builder
            .ConfigurePrimaryHttpMessageHandler(provider =>
            {
                // The handler factory runs when the HttpClient factory builds a primary handler,
                // so the certificate is read from the singleton ICertificateManager at that point.
                var certificateManager = provider.GetRequiredService<ICertificateManager>();
                var certificate = certificateManager.GetClientCertificate();

                return new HttpClientHandler
                {
                    SslProtocols = SslProtocols.Tls12,
                    ClientCertificates = { certificate }
                };
            })
            .AddHeaderPropagation()
            .AddPolicyHandler(HttpPolicyExtensions.HandleTransientHttpError()
                .OrInner<HttpRequestException>()
                .WaitAndRetryAsync(
                    retryCount: 5,
                    sleepDurationProvider: _ => TimeSpan.FromSeconds(3))
            );
    }
}
