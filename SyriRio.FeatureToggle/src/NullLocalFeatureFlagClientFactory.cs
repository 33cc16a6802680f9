/*
 * Always returns a new NullLocalFeatureFlagClient, ignoring both the version and relay proxy
 * arguments.
 */
namespace SyriRio.FeatureToggle
{
    public class NullLocalFeatureFlagClientFactory : IFeatureFlagClientFactory
    {
        public IFeatureFlagClient CreateClient(bool useLatestClientVersion = false, string relayProxy = null)
        {
            return new NullLocalFeatureFlagClient();
        }
    }
}
