/*
 * Shared constants: a reserved all-F agency GUID, three role name strings and the checksum
 * algorithm name.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Constants;

public class Constants
{
    public static readonly Guid PredefinedAllAgencyGuid = new Guid("ffffffff-ffff-ffff-ffff-ffffffffffff");

    public const string UploadRole = "Upload";
    public const string PublishRole = "Publish";
    public const string PublishAllRole = "Publish.All";

    public const string Sha256 = "sha256";
}
