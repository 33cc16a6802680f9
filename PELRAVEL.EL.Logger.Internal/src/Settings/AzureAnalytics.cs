/*
 * Azure Analytics settings: a workspace id and an authentication id, with Enabled and IsGovernment
 * both defaulting to true.
 */
namespace PELRAVEL.EL.Logger.Internal.Settings
{
    public class AzureAnalytics
    {
        public bool Enabled { get; set; } = true;

        public string? WorkspaceId { get; set; }

        public string? AuthenticationId { get; set; }

        public bool IsGovernment { get; set; } = true;
    }
}
