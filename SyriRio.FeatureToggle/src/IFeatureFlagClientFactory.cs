/*
 * Builds an IFeatureFlagClient, optionally choosing a newer client and a relay proxy.
 */
namespace SyriRio.FeatureToggle
{
	public interface IFeatureFlagClientFactory
	{
		IFeatureFlagClient CreateClient(bool useLatestClientVersion = false, string relayProxy = null);
	}
}
