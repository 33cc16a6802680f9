/*
 * Byte-valued file kinds; ReleaseNotes takes the implicit value 1.
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    public enum FileType : byte
    {
        [EnumMember(Value = "Firmware")]
        Firmware = 0,
        [EnumMember(Value = "ReleaseNotes")]
        ReleaseNotes
    }
}
