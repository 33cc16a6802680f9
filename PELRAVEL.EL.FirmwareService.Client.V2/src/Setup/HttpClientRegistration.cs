/*
 * Registers the firmware service clients as typed HttpClients in dependency injection. Both public
 * methods validate the settings first, then register an interface with its class. Each client gets
 * its base address and a timeout of TimeOut seconds, which defaults to 30. Each client's primary
 * handler presents a client certificate built from the base64 Certificate setting and its
 * Password. Both values are first decrypted through ISettingsCryptographer when one is registered.
 */
using PELRAVEL.EL.FirmwareService.Client.V2.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Setup;

public static class HttpClientRegistration
{
    /// <summary>
    /// Add a http client for the firmware service data access. To be used where allowing custom content is allowed and encrypted data is expected
    /// </summary>
    /// <param name="services"></param>
    /// <param name="settings"></param>
    /// <returns><see cref="IHttpClientBuilder"/></returns>

    public static IHttpClientBuilder AddEncryptedFirmwareServiceClient(this IServiceCollection services, FirmwareServiceClientSettings settings)
    {
        return BuildHttpClient<IEncryptedFirmwareServiceHttpClient, EncryptedFirmwareServiceHttpClient>(services, settings);
    }


    /// <summary>
    /// Add a http client for the firmware service data access. To be used where allowing custom content is not wanted.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="settings"></param>
    /// <returns><see cref="IHttpClientBuilder"/></returns>
    public static IHttpClientBuilder AddFirmwareServiceClient(this IServiceCollection services, FirmwareServiceClientSettings settings)
    {
        return BuildHttpClient<IFirmwareServiceClient, FirmwareServiceClient>(services, settings);
    }

    private static IHttpClientBuilder BuildHttpClient<TInterface, TClass>(IServiceCollection services, FirmwareServiceClientSettings settings) where TInterface : class where TClass : class, TInterface
    {
        // Validation runs before anything is registered, so a missing URL or certificate, or a
        // non-positive timeout, throws ArgumentException at startup rather than on first use.
        ValidateHttpClientSettings(settings);

        return services.AddHttpClient<TInterface, TClass>(client =>
        {
            // new Uri throws for a value that is not an absolute URI; this lambda runs each time a
            // client is created.
            client.BaseAddress = new Uri(settings.FirmwareServiceUrl);
            client.Timeout = TimeSpan.FromSeconds(settings.TimeOut);
        })
            .ConfigurePrimaryHttpMessageHandler(sp =>
            {
                var certificate = GetCertificate(settings, sp);

                var handler = new HttpClientHandler();

                if (settings.IsOnPremise)
                {
                    handler.SslProtocols = SslProtocols.Tls12;
                }
                else
                {
                    handler.SslProtocols = SslProtocols.Tls12;
                }

                handler.ClientCertificates.Add(certificate);

                return handler;
            });
    }

    private static X509Certificate2 GetCertificate(FirmwareServiceClientSettings settings, IServiceProvider sp)
    {
        // GetService returns null when no cryptographer is registered, and the settings are then
        // used as a plain base64 certificate and a plain password.
        var cryptographer = sp.GetService<ISettingsCryptographer>();
        if (cryptographer == null)
        {
            return new X509Certificate2(Convert.FromBase64String(settings.Certificate), settings.Password);
        }

        var decryptedPassword = cryptographer.Decrypt(settings.Password);
        // The certificate setting is decrypted first, and the decrypted text is then decoded from
        // base64.
        return new X509Certificate2(Convert.FromBase64String(cryptographer.Decrypt(settings.Certificate)), decryptedPassword);
    }

    private static void ValidateHttpClientSettings(FirmwareServiceClientSettings settings)        
    {
        if (settings.FirmwareServiceUrl == null)
            throw new ArgumentException("FirmwareServiceClientSettings.FirmwareServiceUrl is required");

        if (settings.Certificate == null)
            throw new ArgumentException("FirmwareServiceClientSettings.Certificate is required");

        // HttpClient.Timeout rejects zero and negative spans, so this check reports the problem
        // with the setting's name instead.
        if (settings.TimeOut <= 0)
            throw new ArgumentException("FirmwareServiceClientSettings.TimeOut must be greater than 0");
    }
}
