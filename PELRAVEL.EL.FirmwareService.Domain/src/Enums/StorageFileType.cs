/*
 * Int-valued storage file kinds 0 to 2, serialized by EnumMember names such as EncryptedFirmware.
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    public enum StorageFileType
    {
        [EnumMember(Value = "Firmware")]
        Firmware,
        [EnumMember(Value = "ReleaseNotes")]
        ReleaseNotes,
        [EnumMember(Value = "EncryptedFirmware")]
        EncryptedFirmware
    }
}
