/*
 * Three-way outcome code, success, failure or error, serialized as lower-case strings through
 * EnumMember attributes.
 */
using System.Runtime.Serialization;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Enums
{
    public enum Status
    {
        [EnumMember(Value = "success")]
        Success = 0x0,
        [EnumMember(Value = "failure")]
        Failure = 0x1,
        [EnumMember(Value = "error")]
        Error = 0x2
    }
}
