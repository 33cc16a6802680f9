/*
 * Evaluates flags through the older LaunchDarkly.Client SDK, describing each request as the system
 * user that User builds for the given agency. The agency-less and list overloads all route through
 * the agency-aware IsFeatureEnabled methods. The list overloads collect the names that evaluate
 * true and serialize them with Json.NET as a JSON array.
 */
using System;
using System.Collections.Generic;
using LD = LaunchDarkly.Client;
using Newtonsoft.Json;

namespace SyriRio.FeatureToggle
{
	public class LaunchDarklyFeatureFlagClient: IFeatureFlagClient
	{
		private readonly LD.ILdClient _ldClient;

		public LaunchDarklyFeatureFlagClient(LD.ILdClient ldClient)
		{
			_ldClient = ldClient;
		}
        
		public bool IsFeatureEnabled(string featureToggleName, bool defaultValue = false)
		{
            // Passes Guid.Empty as the agency, so all agency-less checks evaluate against one
            // shared system user.
            return IsFeatureEnabled(featureToggleName, Guid.Empty, defaultValue);
        }
		public bool IsFeatureEnabled(string featureToggleName, Guid agencyId, bool defaultValue = false)
		{
            
            var user = User.CreateSystemUser(agencyId).ToLaunchDarklyUser();
			// A null client short-circuits to false and ignores defaultValue: with defaultValue
			// true and no client, the result is false.
			return _ldClient != null && _ldClient.BoolVariation(featureToggleName, user, defaultValue);
		}

        public bool IsFeatureEnabled(string featureToggleName, bool isOpenLdap, Guid agencyId, bool defaultValue = false)
        {

            // Same as the overload above, but the user also carries a boolean isOpenLDAP custom
            // attribute that targeting can match.
            var user = User.CreateSystemUser(agencyId, isOpenLdap).ToLaunchDarklyUserWithIsOpenLdap();
            return _ldClient != null && _ldClient.BoolVariation(featureToggleName, user, defaultValue);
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
            // A null list yields "[]". Each element, duplicates included, is checked in order, so
            // ["a","b"] with only b on gives ["b"].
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
                // Each item supplies its own default, and no isOpenLdap attribute is sent.
                if (IsFeatureEnabled(flag.FeatureFlagName, agencyId, flag.DefaultValue))
                    featureFlagsList.Add(flag.FeatureFlagName);
            });

            return JsonConvert.SerializeObject(featureFlagsList);
        }
    }
}
