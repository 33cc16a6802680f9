/*
 * Mutable settings holding an SDK key, a client-version switch and a relay proxy value, matching
 * the LaunchDarkly factory's inputs.
 */
namespace SyriRio.FeatureToggle.Settings
{
    public class FeatureToggleSettings : IFeatureToggleSettings
    {
        public FeatureToggleSettings()
        {
            LaunchDarklySdkKey = "";
        }
        public string LaunchDarklySdkKey { get; set; }
        public bool UseLatestClientVersion { get; set; }
        public string RelayProxy { get; set; }
    }
}
