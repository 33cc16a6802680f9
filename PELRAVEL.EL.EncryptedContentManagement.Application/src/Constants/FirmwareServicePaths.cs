/*
 * Builds the internal route to an encrypted published firmware file from the firmware Guid, which
 * interpolates in its default hyphenated form.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants;

[SuppressMessage("Minor Code Smell", "S1118:Utility classes should not have public constructors", Justification = "This has to be a class instead of a static class for NSwa to generate the Swagger file succssefully.")]
public class FirmwareServicePaths
{
    public static string GetPackagePath(Guid firmwareId) => $"/internal/firmware/published/encrypted/{firmwareId}/file";
}
