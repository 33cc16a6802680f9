/*
 * Logs the application's started, stopping and stopped events as security information. The
 * constructor subscribes to the host lifetime events, but the logger is only resolved when the
 * delegate returned by Configure runs while the pipeline is built. The callbacks therefore rely on
 * that delegate having run before the events fire.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;
using System;

namespace PELRAVEL.EL.Logger.Filters;

public class LoggingStartupFilter : IStartupFilter
{
    ILogger<LoggingStartupFilter>? _logger;

    public LoggingStartupFilter(IHostApplicationLifetime hostApplicationLifetime)
    {
        hostApplicationLifetime.ApplicationStarted.Register(OnStarted);
        hostApplicationLifetime.ApplicationStopped.Register(OnStopped);
        hostApplicationLifetime.ApplicationStopping.Register(OnStopping);
    }

    private void OnStopping() => _logger.LogSecurityInformation("Stopping", RequestResults.Success);

    private void OnStopped() => _logger.LogSecurityInformation("Stopped", RequestResults.Success);

    private void OnStarted() => _logger.LogSecurityInformation("Started", RequestResults.Success);

    public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
    {
        return builder =>
        {
            // Resolved from the built application's services. GetService gives null when no such
            // logger is registered, and the as-cast also gives null on a type mismatch.
            _logger = builder.ApplicationServices
                .GetService(typeof(ILogger<LoggingStartupFilter>)) as ILogger<LoggingStartupFilter>;

            next(builder);
        };
    }
}
