/*
 * Byte-valued audit event kinds numbered from 1, so the default 0 matches no defined action.
 */
namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    public enum AuditAction : byte
    {
        FirmwarePublished = 1,
        FirmwareRetired = 2,
        FirmwarePaused = 3,
        FirmwareResumed = 4,
        FirmwareUploaded = 5,
        FirmwareDeleted = 6,
        FirmwareSetIntermediate = 7,
        FirmwareInformationViewed = 8,
    }
}
