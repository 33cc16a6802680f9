/*
 * Builds the log path under the machine-wide application data folder; the result ends in the ecm_
 * prefix rather than a separator, so it names a file stem, not a folder, which Program passes as
 * Logger:FileConfiguration:Path.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.VMEX;

public static class ServiceSettingsProvider
{
    private static readonly string ProgramDataPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Pritatro Solutions",
        "Encrypted Content Management"
    );

    private const string LogDirectory = "logs";
    private const string LogFilePrefix = "ecm_";

    public static string GetServiceLogPath()
    {
        return Path.Combine(
            ProgramDataPath,
            LogDirectory,
            LogFilePrefix
        );
    }
}
