/*
 * Holds two feature-flag keys as public string constants, so every check of a flag uses one shared
 * spelling instead of repeating the literal key.
 */
using System.Diagnostics.CodeAnalysis;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants;

[SuppressMessage("Minor Code Smell", "S1118:Utility classes should not have public constructors", Justification = "This has to be a class instead of a static class for NSwa to generate the Swagger file succssefully.")]
public class FeatureFlags
{
    public const string M500UsbOffloadKeyRotation = "m500-usb-offload-key-rotation";

    public const string ECMDeviceIdRotation = "ecm-deviceid-rotation";
}
