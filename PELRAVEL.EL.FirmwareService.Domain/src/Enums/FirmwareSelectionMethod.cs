/*
 * Byte-valued selection methods numbered from 1, so the default 0 names no member.
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    public enum FirmwareSelectionMethod : byte
    {
        [EnumMember(Value = "SyriRioVideo")]
        SyriRioVideo = 1,
        [EnumMember(Value = "Custom")]
        Custom = 2
    }
}
