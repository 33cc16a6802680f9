namespace PELRAVEL.EL.Logger.Extensions.Enums;

/// <summary>
///     The request results statuses
/// </summary>
public enum RequestResults
{
    /// <summary>
    /// Stored uppercased, for example "FAIL".
    /// </summary>
    Success,
    Fail,
    Queued,
    AccessDenied,
    ClientError,
    Rejected,
    Unknown
}
