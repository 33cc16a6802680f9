/*
 * Answers feature questions from configuration and per-agency flags. A ProjectType of exactly
 * "VMEX", read once at construction, turns device id rotation on for every agency. For other
 * project types, the ecm-deviceid-rotation flag decides per agency.
 */
using Microsoft.Extensions.Configuration;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using SyriRio.FeatureToggle;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;

public class FeatureManager : IFeatureManager
{
    private readonly IFeatureFlagClient _featureFlagClient;
    private bool _isVmex;

    public FeatureManager(IConfiguration configuration, IFeatureFlagClient featureFlagClient)
    {
        // A missing ProjectType reads as null, which never equals "VMEX".
        _isVmex = configuration.GetValue<string>("ProjectType")
            == "VMEX";
        _featureFlagClient = featureFlagClient;
    }

    public bool IsDeviceIdRotationEnable(Guid agencyId)
    {
        return _isVmex || _featureFlagClient.IsFeatureEnabled("ecm-deviceid-rotation", agencyId);
    }

    public bool IsVmex()
    {
        return _isVmex;
    }
}
