/*
 * Init-only feature-flag client settings: an SDK key, a latest-client-version switch and a relay
 * proxy address.
 */
using System.Diagnostics.CodeAnalysis;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Configurations;

[ExcludeFromCodeCoverage]
public class LaunchDarklySettings
{
    public string SdkKey { get; init; }
    public bool UseLatestClientVersion { get; init; }
    public string RelayProxy { get; init; }
}
