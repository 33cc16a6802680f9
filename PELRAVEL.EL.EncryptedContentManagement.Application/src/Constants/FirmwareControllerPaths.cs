/*
 * Builds the firmware API routes for a package and for its key; the Guid appears in hyphenated
 * form, as in "/api/ecm/firmware/{guid}/key".
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants;

public static class FirmwareControllerPaths
{
    public static string GetPackageDataPath(Guid firmwareId) => $"/api/ecm/firmware/{firmwareId}";

    public static string GetKeyPath(Guid firmwareId) => $"/api/ecm/firmware/{firmwareId}/key";
}
