/*
 * Byte-valued environment kinds; OnPrem is 0 and so the default value.
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    public enum EnvironmentType : byte
    {
        [EnumMember(Value = "OnPrem")]
        OnPrem = 0,
        [EnumMember(Value = "Cloud")]
        Cloud = 1,
    }
}
