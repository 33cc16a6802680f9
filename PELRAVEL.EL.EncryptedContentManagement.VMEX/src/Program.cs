/*
 * Builds and runs the host for the encrypted content management web service, which can also run as
 * a Windows service. Main runs build-and-run inside the bootstrap logger context with a startup
 * error message. The host layers its own configuration root over the defaults and sets up logging
 * under the service name. It accepts client certificates on HTTPS and hands service and pipeline
 * setup to Startup.
 */
using PELRAVEL.EL.Logger.BootstrapLogger;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.EnvironmentVariables;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Logger;

namespace PELRAVEL.EL.EncryptedContentManagement.VMEX;

public static class Program
{
    /// <summary>
    /// Used for logging and as the Windows service name; Startup keeps its own copy of the same
    /// string.
    /// </summary>
    private const string ServiceName = "EncryptedContentManagement";

    /// <summary>
    /// Entry point
    /// </summary>
    public static void Main()
    {
        BootstrapLogger.RunInLoggerContext(
            () => CreateHostBuilder().Build().Run(),
            "Error on service starting"
        );
    }

    public static IHostBuilder CreateHostBuilder()
    {
        return Host.CreateDefaultBuilder()
            .ConfigureAppConfiguration((hostingContext, configHost) =>
            {
                var env = hostingContext.HostingEnvironment;
                // The built root is added as a single source after the default sources, so its
                // values override those of CreateDefaultBuilder.
                configHost.AddConfiguration(CreateConfiguration(env));
            })
            .ConfigureLogging((context, builder) => builder.AddELLogger(context.Configuration, ServiceName))
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.ConfigureKestrel((_, opt) =>
                {
                    opt.ConfigureHttpsDefaults(adapterOptions =>
                    {
                        // AllowCertificate asks for a client certificate but still accepts
                        // connections without one, and AllowAnyClientCertificate accepts whatever
                        // certificate is presented without Kestrel validating it.
                        adapterOptions.ClientCertificateMode = ClientCertificateMode.AllowCertificate;
                        adapterOptions.AllowAnyClientCertificate();
                    });
                });

                webBuilder.UseStartup<Startup>();
            })
            .UseWindowsService(options => { options.ServiceName = ServiceName; });
    }

    private static IConfigurationRoot CreateConfiguration(IHostEnvironment env)
    {
        // Later sources override earlier ones: both JSON files must exist, environment variables
        // can replace the log path, and ProjectType comes after them, so it reads VMEX unless user
        // secrets set it.
        return new ConfigurationBuilder()
            .SetBasePath(env.ContentRootPath)
            .AddJsonFile("appsettings.json", optional: false)
            .AddJsonFile("appsettings.OnPrem.json", optional: false)
            .AddInMemoryCollection(new Dictionary<string, string>
            {
                { "Logger:FileConfiguration:Path", ServiceSettingsProvider.GetServiceLogPath() }
            })
            .AddEnvironmentVariables()
            .AddInMemoryCollection(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("ProjectType", "VMEX")
            })
            .AddUserSecrets<Startup>(optional: true)
            .Build();
    }
}
