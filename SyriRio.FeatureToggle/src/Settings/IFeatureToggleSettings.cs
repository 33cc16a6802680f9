/*
 * Read-only view of the SDK key, version switch and relay proxy.
 */
namespace SyriRio.FeatureToggle.Settings
{
    public interface IFeatureToggleSettings
    {
        string LaunchDarklySdkKey { get; }
        bool UseLatestClientVersion { get; }
        string RelayProxy { get; }

    }
}
