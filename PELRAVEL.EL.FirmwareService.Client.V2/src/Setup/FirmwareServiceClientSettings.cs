namespace PELRAVEL.EL.FirmwareService.Client.V2.Setup;

/// <summary>
/// Holds the values needed to register either client.
/// </summary>
public class FirmwareServiceClientSettings
{
    public string FirmwareServiceUrl { get; set; }

    /// <summary>
    /// Base64 PFX data. It is encrypted when an ISettingsCryptographer is registered.
    /// </summary>
    public string Certificate { get; set; }

    public string Password { get; set; }

    public bool IsOnPremise { get; set; }

    /// <summary>
    /// Timeout in seconds; it must be greater than 0.
    /// </summary>
    public int TimeOut { get; init; } = 30;
}
