/*
 * Builds the process-wide Serilog logger from configuration and makes it the only logging provider
 * of the ILoggingBuilder. AddELLogger reads the "Logger" section, stacks the enrichers, picks a
 * console sink, and then lets each Initialize helper add a file, ELK HTTP or Azure Log Analytics
 * sink only when its settings are complete. An optional caller delegate can change the
 * configuration last, before the logger is created and stored in Log.Logger, which both the
 * startup message and the Serilog provider then use. Missing settings never throw here; they only
 * leave the matching sink out.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Elastic.Apm.SerilogEnricher;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Logger.Enrichers;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.AdditionalLogProperties;
using PELRAVEL.EL.Logger.Extensions.Enrichers;
using PELRAVEL.EL.Logger.Extensions.Enums;
using PELRAVEL.EL.Logger.Http;
using PELRAVEL.EL.Logger.Http.Idm;
using PELRAVEL.EL.Logger.Internal.Configuration;
using PELRAVEL.EL.Logger.Internal.Formatters;
using Serilog;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;
using Serilog.Formatting.Json;
using Serilog.Sinks.AzureAnalytics;
using Serilog.Sinks.Http.BatchFormatters;
using Serilog.Sinks.SystemConsole.Themes;
using AzureAnalytics = PELRAVEL.EL.Logger.Internal.Settings.AzureAnalytics;
using ElkStack = PELRAVEL.EL.Logger.Internal.Settings.ElkStack;
using FileConfiguration = PELRAVEL.EL.Logger.Internal.Settings.FileConfiguration;
using LoggerSettings = PELRAVEL.EL.Logger.Internal.Settings.Logger;

namespace PELRAVEL.EL.Logger
{
    public static class ELLoggerExtension
    {
        public static ILoggingBuilder AddELLogger(this ILoggingBuilder builder, IConfiguration configuration, string appName, Func<LoggerConfiguration, IConfiguration, LoggerConfiguration> customLogger = null)
        {
            // appName is required because it is stamped on every event and is the log name sent to
            // Log Analytics.
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentException("Parameter should have not null or empty value", nameof(appName));
            }

            // Get returns null when the "Logger" section is absent, which is why every later use
            // goes through ?. and null settings mean console on, default template and no other
            // sinks.
            var loggerSettings = configuration.GetSection("Logger").Get<LoggerSettings>();
            var outputTemplate = Output.BuildOutputTemplate(loggerSettings?.ConsoleOutputExtension, loggerSettings?.SkipAgencyId);

            // ReadFrom.Configuration first applies whatever levels and sinks the Serilog
            // configuration section defines; the code below only adds to them.
            var logger = new LoggerConfiguration()
                .ReadFrom.Configuration(configuration)
                .Enrich.FromLogContext()
                .Enrich.WithThreadId()
                .Enrich.With(new ELLoggerPropertiesEnricher(new AdditionalLogPropertiesBuilder().WithAppName(appName).Build()));

            // Add Elastic Apm correlation ids if Elastic Apm is configured
            if (configuration.GetSection("ElasticApm").Exists())
            {
                logger.Enrich.WithElasticApmCorrelationInfo();
            }

            // Added after the enrichers above, so it runs after the properties they add are
            // already on the event.
            logger.Enrich.With(new RemovePropertiesEnricher());

            // True when settings are null or DisableConsoleLogging is false, so console output is
            // on unless it is turned off explicitly.
            if (loggerSettings is not { DisableConsoleLogging: true })
            {
                if (loggerSettings is { CPECluster: true })
                {
                    // Cluster mode writes JSON to the console, and neither enables SelfLog nor
                    // adds MachineName.
                    logger.WriteTo.Console(new CPEClusterTextFormatter(new JsonValueFormatter("_typeTag")));
                }
                else
                {
                    // SelfLog is enabled only on this branch, so the SelfLog.WriteLine calls in
                    // the helpers below print only when the plain console sink is chosen.
                    SelfLog.Enable(msg => Console.WriteLine("[Logger] " + msg));
                    logger.Enrich.WithProperty("MachineName", Dns.GetHostName());
                    logger.WriteTo.Console(outputTemplate: outputTemplate, theme: SystemConsoleTheme.Literate);
                }
            }

            // Each helper returns without changes when its settings are null, disabled or
            // incomplete.
            InitializeFileLogger(logger, loggerSettings?.FileConfiguration, outputTemplate);
            InitializeKibana(logger, loggerSettings?.ElkStack, configuration);
            InitializeLogAnalytics(logger, loggerSettings?.AzureAnalytics, appName);

            if (customLogger != null)
            {
                // The delegate's return value replaces the configuration, so it may return a new
                // one; it runs after all built-in sinks are added.
                logger = customLogger(logger, configuration);
            }

            // With dispose set to true below, the provider disposes this global logger, flushing
            // batched sinks, when it is itself disposed.
            Log.Logger = logger.CreateLogger();
            LogServiceStartup(Log.Logger, appName);

            // By default, we remove all other logging providers from container. We rely on Serilog.
            return builder.ClearProviders().AddSerilog(Log.Logger, dispose: true);
        }

        /// <summary>
        /// Example: Path "logs/app" and FileSizeInMB 10 give file "logs/app.log" with a limit of 10
        /// * 1024 * 1024 = 10,485,760 bytes; Serilog adds a date suffix before the extension and
        /// starts a new file each day or when the limit is reached.
        /// </summary>
        private static void InitializeFileLogger(LoggerConfiguration logger, FileConfiguration settings,
            string outputTemplate)
        {
            if (settings is not null && settings.Enabled && !string.IsNullOrEmpty(settings.Path))
            {
                SelfLog.WriteLine("Initializing log rolling");
                logger.WriteTo.File(
                    $"{settings.Path}.log",
                    outputTemplate: outputTemplate,
                    fileSizeLimitBytes: settings.FileSizeInMB * 1024 * 1024,
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileTimeLimit: TimeSpan.FromDays(settings.RetainedDays), // Number of days to keep rolled log files
                    retainedFileCountLimit: settings.RetainedPerDay // Number of rolled log files to keep
                );
            }
        }

        /// <summary>
        /// The sink is added only when Url, Application, Environment and all three Idm values are
        /// set; otherwise no ELK sink exists and nothing is reported.
        /// </summary>
        private static void InitializeKibana(LoggerConfiguration logger, ElkStack settings, IConfiguration configuration)
        {
            if (settings is not null &&
                settings.Enabled &&
                !string.IsNullOrEmpty(settings.Url) &&
                !string.IsNullOrEmpty(settings.Application) &&
                !string.IsNullOrEmpty(settings.Environment)
               )
            {
                if (!string.IsNullOrEmpty(settings.Idm?.Url) &&
                    !string.IsNullOrEmpty(settings.Idm.ClientId) &&
                    !string.IsNullOrEmpty(settings.Idm.Secret))
                {
                    SelfLog.WriteLine("Initializing ElkHttpClient");
                    logger.WriteTo.Http($"https://{settings.Url}",
                        queueLimitBytes: 83_886_000,
                        logEventsInBatchLimit: 1000,
                        batchSizeLimitBytes: Internal.Configuration.Constants.KibanaMaxSizeInBytes,
                        httpClient: new ElkHttpClient(new IdmService(settings.Idm)),
                        configuration: configuration,
                        textFormatter: new CPEApiTextFormatter(settings.Application,
                            settings.Environment,
                            new JsonValueFormatter("_typeTag"))
                    );
                }
            }
        }

        /// <summary>
        /// The sink arguments below are positional, so their meaning follows the sink's parameter
        /// order; appName becomes the log name, Verbose keeps every level, and IsGovernment selects
        /// the US Government endpoint.
        /// </summary>
        private static void InitializeLogAnalytics(LoggerConfiguration logger, AzureAnalytics settings, string appName)
        {
            if (settings is not null &&
                settings.Enabled &&
                !string.IsNullOrEmpty(settings.AuthenticationId) &&
                !string.IsNullOrEmpty(settings.WorkspaceId))
            {
                SelfLog.WriteLine("Initializing AzureAnalytics");
                logger.WriteTo.AzureAnalytics(
                    settings.WorkspaceId,
                    settings.AuthenticationId,
                    appName,
                    LogEventLevel.Verbose,
                    true,
                    null,
                    2000,
                    100,
                    settings.IsGovernment ? AzureOfferingType.US_Government : AzureOfferingType.Public,
                    null,
                    true,
                    null
                );
            }
        }

        /// <summary>
        /// The doubled braces in these interpolated strings yield single literal braces, so the
        /// result is a message template with named holes that are filled positionally from the
        /// values array below.
        /// </summary>
        private static void LogServiceStartup(Serilog.ILogger logger, string appName)
        {
            var initializeMessage = $"Initializing {{appName}} {{appVer}}" +
                                    $"{Environment.NewLine}User Name: {{UserName}}" +
                                    $"{Environment.NewLine}Machine Name: {{MachineName}}" +
                                    $"{Environment.NewLine}IP Address: {{IpAddress}}" +
                                    $"{Environment.NewLine}System Version: {{SystemVersion}}";

            // define log values
            var machineName = "[Unknown]";
            // Stays IPAddress.None when the lookup throws; when the host has no IPv4 address,
            // FirstOrDefault sets it to null.
            var ipAddress = IPAddress.None;
            try // sometimes we don't have permissions to get the host name and IP address
            {
                machineName = Dns.GetHostName();
                ipAddress = Dns.GetHostEntry(machineName).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (Exception)
            {
                // ignored
            }

            // Order must match the template holes: appName, appVer, UserName, MachineName,
            // IpAddress, SystemVersion; the version is null when there is no entry assembly.
            var values = new object[] { // an order is important!!
                appName,
                Assembly.GetEntryAssembly()?.GetName().Version,
                !string.IsNullOrWhiteSpace(Environment.UserName) ? Environment.UserName : "[Unknown]",
                machineName,
                ipAddress,
                $"{Environment.OSVersion} {(Environment.Is64BitOperatingSystem ? "64bit" : "32bit")}"
            };

            // log the service started to indicate everything was initialized correctly
            logger.LogSecurityInformation(initializeMessage, RequestResults.Unknown, "", "", null, values);
        }
    }
}
