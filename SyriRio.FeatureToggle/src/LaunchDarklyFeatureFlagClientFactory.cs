/*
 * Creates a LaunchDarkly-backed client from an SDK key. A flag chooses between the older
 * LaunchDarkly.Client SDK and the newer LaunchDarkly.Sdk.Server SDK, and each is wrapped in its
 * matching IFeatureFlagClient.
 */
using System.Net.Http;
using System.Net.Security;
using SyriRio.FeatureToggle.Settings;

namespace SyriRio.FeatureToggle
{
    public class LaunchDarklyFeatureFlagClientFactory : IFeatureFlagClientFactory
	{
		private string _sdkKey;

		public LaunchDarklyFeatureFlagClientFactory(string sdkKey)
		{
			_sdkKey = sdkKey;
		}

		public IFeatureFlagClient CreateClient(bool useLatestClientVersion = false, string relayProxy = null)
		{

			if (!useLatestClientVersion)
			{
				// Older SDK with streaming turned off; relayProxy is not used in this branch.
				var config = LaunchDarkly.Client.Configuration.Default(_sdkKey).WithIsStreamingEnabled(false);
				var ldClient = new LaunchDarkly.Client.LdClient(config);
				return new LaunchDarklyFeatureFlagClient(ldClient);
			}
			else
			{
				LaunchDarkly.Sdk.Server.Configuration config;

				// A null or empty relayProxy falls back to the default server configuration.
				if (!string.IsNullOrEmpty(relayProxy))
				{
					// The handler's certificate callback accepts a connection only when the TLS
					// check reported no policy errors.
					var messageHandler = new HttpClientHandler()
					{
						ClientCertificateOptions = ClientCertificateOption.Manual,
						ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) => policyErrors == SslPolicyErrors.None
					};
					config = LaunchDarkly.Sdk.Server.Configuration.Builder(_sdkKey)
						.ServiceEndpoints(
							LaunchDarkly.Sdk.Server.Components.ServiceEndpoints()
								.RelayProxy(relayProxy))
						.Http(LaunchDarkly.Sdk.Server.Components.HttpConfiguration().MessageHandler(messageHandler)).Build();
				}
				else
				{
					config = LaunchDarkly.Sdk.Server.Configuration.Default(_sdkKey);
				}

				var ldClient = new LaunchDarkly.Sdk.Server.LdClient(config);
				return new LaunchDarklyFeatureFlagSdkClient(ldClient);
			}
		}
    }
}
