/*
 * Two-value synchronization outcome in which the default 0 means Success.
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    public enum SynchronizationStatusType
    {
        [EnumMember(Value = "Success")]
        Success,
        [EnumMember(Value = "Failure")]
        Failure
    }
}
