/*
 * Byte-backed state of a recording event: incomplete (0) or complete (1).
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

public enum RecordingEventStatus : byte
{
    [EnumMember(Value = "incomplete")] Incomplete = 0x00,

    [EnumMember(Value = "complete")] Complete = 0x01,
}
