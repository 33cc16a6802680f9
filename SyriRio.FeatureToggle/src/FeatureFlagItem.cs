/*
 * Pairs a flag name with its own default value for batch checks.
 */
namespace SyriRio.FeatureToggle
{
    public class FeatureFlagItem
    {
        public string FeatureFlagName { get; set; }
        public bool DefaultValue { get; set; }
    }
}
