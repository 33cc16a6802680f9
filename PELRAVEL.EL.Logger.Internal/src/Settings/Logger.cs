/*
 * Root logger settings that combine optional file, ELK and Azure Analytics sections with a console
 * extension and four flags; each flag defaults to false.
 */
namespace PELRAVEL.EL.Logger.Internal.Settings
{
    public class Logger
    {
        public FileConfiguration? FileConfiguration { get; set; }

        public ElkStack? ElkStack { get; set; }

        public AzureAnalytics? AzureAnalytics { get; set; }

        public string? ConsoleOutputExtension { get; set; }

        public bool DisableConsoleLogging { get; set; } = false;
        
        public bool SkipAgencyId { get; set; } = false;

        public bool CPECluster { get; set; } = false;
    }
}
