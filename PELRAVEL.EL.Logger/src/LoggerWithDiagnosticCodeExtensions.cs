/*
 * Writes a single log event at Information, Warning or Error with a diagnostic code attached as a
 * log property. Each public method forwards to LogWithDiagnosticCode, which pushes the code onto
 * Serilog's log context only around that one Log call, so the code does not leak into later
 * events. The property reaches the output only when the ILogger writes through Serilog with
 * log-context enrichment, as AddELLogger sets up.
 */
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Logger.Extensions.AdditionalLogProperties;
using PELRAVEL.EL.Logger.Extensions.Enrichers;
using System;

namespace PELRAVEL.EL.Logger
{
    public static class LoggerWithDiagnosticCodeExtensions
    {
        public static void LogInformationWithDiagnosticCode(this ILogger logger, string message, string diagnosticCode, Exception exception = null, params object[] args)
        {
            LogWithDiagnosticCode(logger, LogLevel.Information, message, exception, diagnosticCode, args);
        }

        public static void LogErrorWithDiagnosticCode(this ILogger logger, string message, string diagnosticCode, Exception exception = null, params object[] args)
        {
            LogWithDiagnosticCode(logger, LogLevel.Error, message, exception, diagnosticCode, args);
        }

        public static void LogWarningWithDiagnosticCode(this ILogger logger, string message, string diagnosticCode, Exception exception = null, params object[] args)
        {
            LogWithDiagnosticCode(logger, LogLevel.Warning, message, exception, diagnosticCode, args);
        }

        /// <summary>
        /// The parameter order differs from the public methods (exception before diagnosticCode),
        /// and because exception sits before params args, callers passing template arguments must
        /// supply an exception or null first.
        /// </summary>
        private static void LogWithDiagnosticCode(this ILogger logger, LogLevel logLevel, string message, Exception exception, string diagnosticCode, params object[] args)
        {
            var properties = new AdditionalLogPropertiesBuilder();
            var diagnosticProperties = properties.WithDiagnosticCode(diagnosticCode).Build();
            using (Serilog.Context.LogContext.Push(new ELLoggerPropertiesEnricher(diagnosticProperties)))
            {
                // The check runs inside the using, after the push; on throw the push is still
                // disposed.
                if (logger == null)
                {
                    throw new ArgumentNullException(nameof(logger));
                }
                logger.Log(logLevel, exception, message, args);
            }
        }
    }
}
