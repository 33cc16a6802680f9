/*
 * Byte-valued upgrade profiles; Standard is 0 and therefore the default.
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    public enum UpgradeProfile : byte
    {
        [EnumMember(Value = "Standard")]
        Standard = 0,
        [EnumMember(Value = "Early")]
        Early
    }
}
