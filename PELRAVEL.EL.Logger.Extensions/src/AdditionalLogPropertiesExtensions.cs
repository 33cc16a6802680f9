/*
 * Extension methods on a Microsoft.Extensions.Logging ILogger that each put a single named
 * property into a logging scope. Each one makes a fresh AdditionalLogPropertiesBuilder, applies
 * one With call, turns the result into a one-entry map with BuildAsDictionary and passes that map
 * to BeginScope. The property accompanies entries logged through that scope until the returned
 * IDisposable is disposed, so the caller sets its lifetime. How the map becomes event properties
 * is decided by the logging provider.
 */
using System;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.Logger.Extensions.Constants;

namespace PELRAVEL.EL.Logger.Extensions;

public static class AdditionalLogPropertiesExtensions
{
    public static IDisposable SetAgencyId(this ILogger logger, string tenantId)
    {
        // The ! only quiets the nullable warning; nothing here checks logger for null. The scope
        // key is "AgencyId" even though the parameter is named tenantId.
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithAgencyId(tenantId)
            .BuildAsDictionary());
    }

    public static IDisposable SetCorrelationId(this ILogger logger, string correlationId)
    {
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithCorrelationId(correlationId)
            .BuildAsDictionary());
    }

    public static IDisposable SetDeviceSerialNumber(this ILogger logger, string deviceSerialNumber)
    {
        // WithDeviceSerialNumber marks the value skip-if-empty, but BuildAsDictionary ignores that
        // flag, so a null or empty serial number still enters the scope. The same holds for
        // SetUserAgent and SetUserId.
        return logger!.BeginScope(
            new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
                .WithDeviceSerialNumber(deviceSerialNumber)
                .BuildAsDictionary());
    }

    public static IDisposable SetUserAgent(this ILogger logger, string userAgent)
    {
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithUserAgent(userAgent)
            .BuildAsDictionary());
    }

    public static IDisposable SetUserId(this ILogger logger, string userId)
    {
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithUserId(userId)
            .BuildAsDictionary());
    }

    public static IDisposable SetDiagnosticCode(this ILogger logger, string diagnosticCode)
    {
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithDiagnosticCode(diagnosticCode)
            .BuildAsDictionary());
    }

    public static IDisposable SetReq(this ILogger logger, string req)
    {
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithReq(req)
            .BuildAsDictionary());
    }

    public static IDisposable SetResponseCode(this ILogger logger, int statusCode)
    {
        // The status code is written as text under "reqResult", so 500 becomes "500".
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithResponseCode(statusCode)
            .BuildAsDictionary());
    }

    public static IDisposable SetJobId(this ILogger logger, string jobId)
    {
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithJobId(jobId)
            .BuildAsDictionary());
    }

    public static IDisposable SetProcess(this ILogger logger, string process)
    {
        return logger!.BeginScope(new AdditionalLogProperties.AdditionalLogPropertiesBuilder()
            .WithProcess(process)
            .BuildAsDictionary());
    }
}
