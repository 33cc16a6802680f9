/*
 * Writes security log entries through either a Microsoft.Extensions.Logging ILogger or a Serilog
 * ILogger. Each public method sets a severity from its level: Information gives Low, Warning
 * Medium, Error High, and Serilog Fatal Critical. The severity goes either onto a caller-supplied
 * SecurityPropertiesBuilder or onto a new one filled from result, userId and clientId. The
 * matching private LogSecurity then adds the version, security flag and timestamp, plus defaults
 * for result and severity. It attaches them for one call and writes the message: the Microsoft
 * path uses a scope dictionary, and the Serilog path pushes an ELLoggerPropertiesEnricher onto
 * LogContext.
 */
using System;
using PELRAVEL.EL.Logger.Extensions.Constants;
using PELRAVEL.EL.Logger.Extensions.Enrichers;
using PELRAVEL.EL.Logger.Extensions.Enums;
using PELRAVEL.EL.Logger.Extensions.SecurityLogProperties;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Extensions.Logging;
using SerilogLogger = Serilog.ILogger;
using Serilog.Context;

namespace PELRAVEL.EL.Logger.Extensions;

public static class SecurityLogExtensions
{
    public static void LogSecurityInformation(this ILogger logger, string message,
        SecurityPropertiesBuilder securityPropertiesBuilder, Exception? exception = null, params object[] args)
    {
        // WithSeverity keeps the more severe of the stored and new levels, so a builder already at
        // High stays High here. The builder is changed in place, so its properties, including that
        // severity, stay set if it is passed to later calls.
        securityPropertiesBuilder.WithSeverity(Severity.Low);

        LogSecurity(logger, LogLevel.Information, exception, message, securityPropertiesBuilder,
            args);
    }

    /// <summary>
    /// Calls that pass only a message land here and record result Fail. Format arguments bind to
    /// args only after every optional parameter is given or args is named. In
    /// LogSecurityInformation("n={N}", 0) the literal 0 converts implicitly to RequestResults and
    /// becomes result Success, which leaves args empty.
    /// </summary>
    public static void LogSecurityInformation(this ILogger logger, string message,
        RequestResults result = RequestResults.Fail, string userId = "", string clientId = "",
        Exception? exception = null, params object[] args)
    {
        var securityLogPropertiesBuilder = new SecurityPropertiesBuilder()
            .WithSeverity(Severity.Low)
            .WithRequestResult(result)
            .WithUserId(userId)
            .WithClientId(clientId);

        LogSecurity(logger, LogLevel.Information, exception, message, securityLogPropertiesBuilder,
            args);
    }

    public static void LogSecurityWarning(this ILogger logger, string message,
        SecurityPropertiesBuilder securityPropertiesBuilder, Exception? exception = null, params object[] args)
    {
        securityPropertiesBuilder.WithSeverity(Severity.Medium);

        LogSecurity(logger, LogLevel.Warning, exception, message, securityPropertiesBuilder,
            args);
    }

    public static void LogSecurityWarning(this ILogger logger, string message,
        RequestResults result = RequestResults.Fail, string userId = "", string clientId = "",
        Exception? exception = null, params object[] args)
    {
        var securityLogPropertiesBuilder = new SecurityPropertiesBuilder()
            .WithSeverity(Severity.Medium)
            .WithRequestResult(result)
            .WithUserId(userId)
            .WithClientId(clientId);

        LogSecurity(logger, LogLevel.Warning, exception, message, securityLogPropertiesBuilder,
            args);
    }

    public static void LogSecurityError(this ILogger logger, string message,
        SecurityPropertiesBuilder securityPropertiesBuilder, Exception? exception = null, params object[] args)
    {
        securityPropertiesBuilder.WithSeverity(Severity.High);

        LogSecurity(logger, LogLevel.Error, exception, message, securityPropertiesBuilder, args);
    }

    public static void LogSecurityError(this ILogger logger, string message,
        RequestResults result = RequestResults.Fail, string userId = "", string clientId = "",
        Exception? exception = null, params object[] args)
    {
        var securityLogPropertiesBuilder = new SecurityPropertiesBuilder()
            .WithSeverity(Severity.High)
            .WithRequestResult(result)
            .WithUserId(userId)
            .WithClientId(clientId);

        LogSecurity(logger, LogLevel.Error, exception, message, securityLogPropertiesBuilder, args);
    }

    /// <summary>
    /// Shared by the Microsoft-side overloads. The logger null check runs here, after the caller's
    /// builder has already been changed.
    /// </summary>
    private static void LogSecurity(this ILogger logger, LogLevel logLevel, Exception? exception, string message,
        SecurityPropertiesBuilder? securityPropertiesBuilder = null, params object[] args)
    {
        if (logger is null) throw new ArgumentNullException(nameof(logger));

        // A null builder is replaced by an empty one, which then gets the defaults: result Fail
        // and severity Medium.
        securityPropertiesBuilder ??= new SecurityPropertiesBuilder();

        // This sets ts to the current time on every call, even when the same builder is reused.
        var logProps = securityPropertiesBuilder.WithAllRequiredPropertiesForSecurityLog().BuildAsDictionary();

        // The scope lasts only until the method returns, so the properties go with this single Log
        // call and not with later entries.
        using var scope = logger.BeginScope(logProps);
        // LoggerExtensions.Log treats message as a template filled from args.
        logger.Log(logLevel, exception, message, args);
    }

    public static void LogSecurityInformation(this SerilogLogger logger, string message,
        SecurityPropertiesBuilder securityPropertiesBuilder, Exception? exception = null, params object[] args)
    {
        securityPropertiesBuilder.WithSeverity(Severity.Low);

        LogSecurity(logger, LogLevel.Information, exception, message, securityPropertiesBuilder,
            args);
    }

    public static void LogSecurityInformation(this SerilogLogger logger, string message,
        RequestResults result = RequestResults.Fail, string userId = "", string clientId = "",
        Exception? exception = null, params object[] args)
    {
        var securityLogPropertiesBuilder = new SecurityPropertiesBuilder()
            .WithSeverity(Severity.Low)
            .WithRequestResult(result)
            .WithUserId(userId)
            .WithClientId(clientId);

        LogSecurity(logger, LogLevel.Information, exception, message, securityLogPropertiesBuilder,
            args);
    }

    public static void LogSecurityWarning(this SerilogLogger logger, string message,
        SecurityPropertiesBuilder securityPropertiesBuilder, Exception? exception = null, params object[] args)
    {
        securityPropertiesBuilder.WithSeverity(Severity.Medium);

        LogSecurity(logger, LogLevel.Warning, exception, message, securityPropertiesBuilder,
            args);
    }

    public static void LogSecurityWarning(this SerilogLogger logger, string message,
        RequestResults result = RequestResults.Fail, string userId = "", string clientId = "",
        Exception? exception = null, params object[] args)
    {
        var securityLogPropertiesBuilder = new SecurityPropertiesBuilder()
            .WithSeverity(Severity.Medium)
            .WithRequestResult(result)
            .WithUserId(userId)
            .WithClientId(clientId);

        LogSecurity(logger, LogLevel.Warning, exception, message, securityLogPropertiesBuilder,
            args);
    }

    public static void LogSecurityError(this SerilogLogger logger, string message,
        SecurityPropertiesBuilder securityPropertiesBuilder, Exception? exception = null, params object[] args)
    {
        securityPropertiesBuilder.WithSeverity(Severity.High);

        LogSecurity(logger, LogLevel.Error, exception, message, securityPropertiesBuilder, args);
    }

    public static void LogSecurityError(this SerilogLogger logger, string message,
        RequestResults result = RequestResults.Fail, string userId = "", string clientId = "",
        Exception? exception = null, params object[] args)
    {
        var securityLogPropertiesBuilder = new SecurityPropertiesBuilder()
            .WithSeverity(Severity.High)
            .WithRequestResult(result)
            .WithUserId(userId)
            .WithClientId(clientId);

        LogSecurity(logger, LogLevel.Error, exception, message, securityLogPropertiesBuilder, args);
    }

    /// <summary>
    /// Only the Serilog side has Fatal methods. They pass LogLevel.Critical, which LogSecurity maps
    /// to logger.Fatal.
    /// </summary>
    public static void LogSecurityFatal(this SerilogLogger logger, string message,
        SecurityPropertiesBuilder securityPropertiesBuilder, Exception? exception = null, params object[] args)
    {
        securityPropertiesBuilder.WithSeverity(Severity.Critical);

        LogSecurity(logger, LogLevel.Critical, exception, message, securityPropertiesBuilder, args);
    }

    public static void LogSecurityFatal(this SerilogLogger logger, string message,
        RequestResults result = RequestResults.Fail, string userId = "", string clientId = "",
        Exception? exception = null, params object[] args)
    {
        var securityLogPropertiesBuilder = new SecurityPropertiesBuilder()
            .WithSeverity(Severity.Critical)
            .WithRequestResult(result)
            .WithUserId(userId)
            .WithClientId(clientId);

        LogSecurity(logger, LogLevel.Critical, exception, message, securityLogPropertiesBuilder, args);
    }

    /// <summary>
    /// Properties go through Serilog's LogContext here, which reaches events only when the logger
    /// is configured to enrich from LogContext.
    /// </summary>
    private static void LogSecurity(this SerilogLogger logger, LogLevel logLevel, Exception? exception, string message,
        SecurityPropertiesBuilder? securityPropertiesBuilder = null, params object[] args)
    {
        if (logger is null) throw new ArgumentNullException(nameof(logger));

        securityPropertiesBuilder ??= new SecurityPropertiesBuilder();

        // Kept as the builder rather than a dictionary, so Build can give the enricher the
        // AddIfEmpty flags. Unlike the scope path, empty opted-out values are dropped here.
        var logProps = securityPropertiesBuilder.WithAllRequiredPropertiesForSecurityLog();

        // Disposing the pushed enricher at the end of the using removes it, so it applies only to
        // the event written inside.
        using (LogContext.Push(new ELLoggerPropertiesEnricher(logProps.Build())))
            switch (logLevel)
            {
                case LogLevel.Information:
                    logger.Information(exception, message, args);
                    break;
                case LogLevel.Warning:
                    logger.Warning(exception, message, args);
                    break;
                case LogLevel.Error:
                    logger.Error(exception, message, args);
                    break;
                case LogLevel.Critical:
                    logger.Fatal(exception, message, args);
                    break;
            }
    }
}
