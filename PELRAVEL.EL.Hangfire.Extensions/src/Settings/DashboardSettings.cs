/*
 * Immutable dashboard options read by ConfigureHangfireDashboard: the title, whether every caller
 * has full control, and otherwise the userid values granted full control.
 */
namespace PELRAVEL.EL.Hangfire.Extensions.Settings
{
    public class DashboardSettings
    {
        public DashboardSettings(string title = "Hangfire Dashboard", bool fullControl = false, string[] powerUsers = null)
        {
            Title = title;
            FullControl = fullControl;
            PowerUsers = powerUsers;
        }

        public string Title { get; }
        public bool FullControl { get; }
        public string[] PowerUsers { get; init; }
    }
}
