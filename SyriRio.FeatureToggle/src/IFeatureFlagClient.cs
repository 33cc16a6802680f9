/*
 * Boolean flag checks plus methods that return a JSON string, and each implementation shown
 * serializes the names that came out true as a JSON array. Overloads differ in whether an agency
 * id, an isOpenLdap attribute or per-flag defaults (FeatureFlagItem) are supplied.
 */
using System;
using System.Collections.Generic;

namespace SyriRio.FeatureToggle
{
	public interface IFeatureFlagClient
	{
		bool IsFeatureEnabled(string featureFlagName, bool defaultValue = false);
		bool IsFeatureEnabled(string featureFlagName, Guid agencyId, bool defaultValue = false);
		bool IsFeatureEnabled(string featureFlagName, bool isOpenLdap, Guid agencyId, bool defaultValue = false);
		string GetEnabledFeatureFlagsJson(string featureFlagName, Guid agencyId, bool defaultValue = false);
		string GetEnabledFeatureFlagsJson(List<string> featureFlagNames, Guid agencyId, bool defaultValue = false);
		string GetEnabledFeatureFlagsJson(List<string> featureFlagNames, bool isOpenLdap, Guid agencyId, bool defaultValue = false);
		string GetEnabledFeatureFlagsJson(List<FeatureFlagItem> featureFlags, Guid agencyId);

	}
}
