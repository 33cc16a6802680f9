namespace PELRAVEL.EL.Logger.Extensions.Enums;

/// <summary>
///     The security log severity statuses
/// </summary>
public enum Severity
{
    /// <summary>
    /// Declared from most to least severe, so Critical has the lowest underlying value.
    /// </summary>
    Critical,
    High,
    Medium,
    Low
}
