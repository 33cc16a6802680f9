/*
 * Configures services and the request pipeline for the host built in Program. ConfigureServices
 * runs the shared initialization with Newtonsoft JSON, binds the local storage settings, and adds
 * the common registrations followed by the deployment-specific ones. Configure first runs every
 * registered container initializer. It then builds the pipeline and Swagger, maps the Hangfire
 * dashboard, and starts recurring jobs whose schedules come from configuration.
 */
using Hangfire;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using PELRAVEL.EL.EncryptedContentManagement.Common.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Common.Hangfire;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Interfaces;
using PELRAVEL.EL.EncryptedContentManagement.VMEX.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.LocalStorage.Models;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares;
using PELRAVEL.EL.ServiceCore.Configuration;
using PELRAVEL.EL.ServiceCore.Extensions;

namespace PELRAVEL.EL.EncryptedContentManagement.VMEX;

public class Startup
{
    private const string ServiceName = "EncryptedContentManagement";

    private readonly IConfiguration _configuration;


    public Startup(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.InitializeService(
            _configuration,
            new ServiceInitializationConfig
            {
                JsonSerializerConfig = new JsonSerializerConfig
                {
                    UseNewtonsoftJson = true
                }
            }
        );

        // The section is bound on first resolution; if it is missing, Get returns null and
        // VmexStorageResolver's constructor then throws ArgumentNullException.
        services.AddSingleton(p => _configuration.GetSection("Infrastructure:LocalStorageSettings").Get<LocalStorageSettings>());

        services
            .AddCommonServices(_configuration, false)
            .AddVmexSpecificServices();
    }

    /// <summary>
    /// Certificates forwarded by the on-prem proxy are read before authentication; the request
    /// context middlewares run for every request, inside the exception handler.
    /// </summary>
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IActionDescriptorCollectionProvider actionDescriptorCollectionProvider)
    {
        foreach (var containerInitializer in app.ApplicationServices.GetServices<IContainerInitializer>())
        {
            // Blocks on each initializer in turn so that local storage exists before any request
            // or job uses it; an exception here propagates out of Configure and stops startup.
            containerInitializer.InitializeAsync().GetAwaiter().GetResult();
        }

        app.UseCertificateForwarding();

        app.InitializeService(env, actionDescriptorCollectionProvider, new BuilderInitializationConfig
        {
            CustomExceptionHandler = builder => builder
                .UseMiddleware<ExceptionHandlingMiddleware>()
                .UseMiddleware<RequestContextPropagationMiddleware>()
                .UseMiddleware<LogContextEnrichmentMiddleware>()
        });

        app.InitializeSwagger(ServiceName);

        // The "Hangfire" policy signs the caller in with the certificate scheme, which the
        // dashboard's filter then requires.
        app.UseEndpoints(endpoints => endpoints
            .MapHangfireDashboard("/hangfire", new DashboardOptions
            {
                Authorization = new[] { new HangfireAuthorizationFilter() }
            })
            .RequireAuthorization("Hangfire"));

        // Both schedules are read as raw strings from configuration, so changing a schedule only
        // takes effect after a restart.
        app.InitializeBackgroundJobs(
            _configuration.GetValue<string>("EventCleanupConfiguration:CleanupJobSchedule"),
            _configuration.GetValue<string>("KeyRotationConfiguration:KeyRotationJobSchedule"));
    }
}
