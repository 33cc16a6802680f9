/*
 * File logging settings: a path, enabled by default, with defaults of 7 retained days, 10 per day
 * and 10 MB file size.
 */
namespace PELRAVEL.EL.Logger.Internal.Settings;

public class FileConfiguration
{
    public string? Path { get; set; }

    public bool Enabled { get; set; } = true;

    public int RetainedDays { get; set; } = 7;

    public int RetainedPerDay { get; set; } = 10;

    public int FileSizeInMB { get; set; } = 10;
}
