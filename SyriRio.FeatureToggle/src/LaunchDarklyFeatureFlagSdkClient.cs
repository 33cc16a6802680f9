/*
 * Evaluates flags through the LaunchDarkly.Sdk.Server SDK, describing each request as a Context
 * built from User's system user for the given agency. It mirrors LaunchDarklyFeatureFlagClient
 * overload for overload. The agency-less and list overloads route through the agency-aware
 * IsFeatureEnabled methods, and the list overloads return the enabled names as a
 * Json.NET-serialized array.
 */
using System;
using System.Collections.Generic;
using LD = LaunchDarkly.Client;
using LDSDK = LaunchDarkly.Sdk;
using LDSDKSERVER = LaunchDarkly.Sdk.Server;
using Newtonsoft.Json;

namespace SyriRio.FeatureToggle
{
	public class LaunchDarklyFeatureFlagSdkClient: IFeatureFlagClient
	{
		private readonly LDSDKSERVER.Interfaces.ILdClient _ldClient;

		public LaunchDarklyFeatureFlagSdkClient(LDSDKSERVER.Interfaces.ILdClient ldClient)
		{
			_ldClient = ldClient;
		}
        
		public bool IsFeatureEnabled(string featureToggleName, bool defaultValue = false)
		{
            // Passes Guid.Empty as the agency, so all agency-less checks share one context key.
            return IsFeatureEnabled(featureToggleName, Guid.Empty, defaultValue);
        }
		public bool IsFeatureEnabled(string featureToggleName, Guid agencyId, bool defaultValue = false)
		{
            // The context key is the agency id. Unlike the older SDK's user, the context carries
            // no secondary key from Id.
            var context = User.CreateSystemUser(agencyId).ToLaunchDarklyContext();

            // With no client this returns false, even when defaultValue is true.
            return _ldClient != null && _ldClient.BoolVariation(featureToggleName, context, defaultValue);
		}
        


        public bool IsFeatureEnabled(string featureToggleName, bool isOpenLdap, Guid agencyId, bool defaultValue = false)
        {
            // Adds a boolean isOpenLDAP attribute to the context for targeting.
            var context = User.CreateSystemUser(agencyId, isOpenLdap).ToLaunchDarklyContextWithIsOpenLdap();
            return _ldClient != null && _ldClient.BoolVariation(featureToggleName, context, defaultValue);
        }

        public string GetEnabledFeatureFlagsJson(string featureToggleName, Guid agencyId, bool defaultValue = false)
		{
			var featureFlags = new List<string>();
			if (IsFeatureEnabled(featureToggleName, agencyId, defaultValue))
				featureFlags.Add(featureToggleName);

			return JsonConvert.SerializeObject(featureFlags);
		}

		public string GetEnabledFeatureFlagsJson(List<string> featureToggleNames, Guid agencyId, bool defaultValue = false)
		{
			var featureFlagsList = new List<string>();
            // A null list gives "[]". Names are checked in list order, and a repeated name appears
            // as often as it evaluates true.
            featureToggleNames?.ForEach(flag =>
            {
                if (IsFeatureEnabled(flag, agencyId, defaultValue))
                    featureFlagsList.Add(flag);
            });

			return JsonConvert.SerializeObject(featureFlagsList);
		}

        public string GetEnabledFeatureFlagsJson(List<string> featureToggleNames, bool isOpenLdap, Guid agencyId, bool defaultValue = false)
        {
            var featureFlagsList = new List<string>();
            featureToggleNames?.ForEach(flag =>
            {
                if (IsFeatureEnabled(flag, isOpenLdap, agencyId, defaultValue))
                    featureFlagsList.Add(flag);
            });

            return JsonConvert.SerializeObject(featureFlagsList);
        }
        public string GetEnabledFeatureFlagsJson(List<FeatureFlagItem> featureFlags, Guid agencyId)
        {
            var featureFlagsList = new List<string>();
            featureFlags?.ForEach(flag =>
            {
                // Uses each item's own default; isOpenLdap is not sent for this overload.
                if (IsFeatureEnabled(flag.FeatureFlagName, agencyId, flag.DefaultValue))
                    featureFlagsList.Add(flag.FeatureFlagName);
            });

            return JsonConvert.SerializeObject(featureFlagsList);
        }
    }
}
