/*
 * Runs a delegate, typically host startup, under a console-only Serilog bootstrap logger. Any
 * exception is logged as a fatal security event with a Fail result and not rethrown, so the method
 * returns normally.
 */
using Serilog;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;
using System;

namespace PELRAVEL.EL.Logger.BootstrapLogger;

public static class BootstrapLogger
{
    public static void RunInLoggerContext(Action action, string message = "Error on service starting")
    {
        Log.Logger = new LoggerConfiguration()
            .WriteTo.Console()
            .CreateBootstrapLogger();

        try
        {
            action.Invoke();
        }
        catch (Exception ex)
        {
            Log.Logger.LogSecurityFatal(message, RequestResults.Fail, exception: ex);
        }
        finally
        {
            // Flushes buffered events on both success and failure.
            Log.CloseAndFlush();
        }
    }
}
