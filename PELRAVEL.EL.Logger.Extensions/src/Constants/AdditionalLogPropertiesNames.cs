/*
 * Property names written into log entries by the builders. The public names are open to callers;
 * the internal ones are fixed keys of security log entries.
 */
namespace PELRAVEL.EL.Logger.Extensions.Constants;

/// <summary>
///     Contains all the additional log properties names
/// </summary>
public static class AdditionalLogPropertiesNames
{
    public const string ApplicationName = "appName";
    public const string AppVer = "appVer";
    public const string CorrelationId = "corID";
    public const string UserId = "userID";
    public const string Req = "req";
    public const string RequestResult = "reqResult";
    public const string MessageId = "MessageId";
    public const string SourceIp = "srcIP";
    public const string UserName = "UserName";
    public const string MachineName = "MachineName";
    public const string IpAddress = "IpAddress";
    public const string SystemVersion = "SystemVersion";
    public const string AgencyId = "AgencyId";
    public const string DeviceSerialNumber = "SerialNumber";
    public const string ExtendedDiagnosticCode = "extendedDiagnosticCode";
    public const string JobId = "jobID";
    public const string Process = "process";
    public const string UserAgent = "userAgent";

    /// <summary>
    /// Builder methods use the literal strings "reqResult", "sev", "req", "jobID" and "process"
    /// instead of these constants, so changing a value here leaves those writes unchanged.
    /// </summary>
    internal const string Version = "v";
    internal const string Security = "soc";
    public const string ClientId = "clientId";
    internal const string Timestamp = "ts";
    /// <summary>
    /// Holds a Severity enum name, which WithMinSeverity parses back to compare levels.
    /// </summary>
    internal const string Severity = "sev";
}
