using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    /// <summary>
    /// Serialized text is lower case ("success"), unlike the member names that ToString returns.
    /// </summary>
    public enum ResponseStatus
    {
        /// <summary>
        /// result success code
        /// </summary>
        [EnumMember(Value = "success")]
        Success,
        /// <summary>
        /// result failed code
        /// </summary>
        [EnumMember(Value = "failure")]
        Failure,
        /// <summary>
        /// result error code
        /// </summary>
        [EnumMember(Value = "error")]
        Error
    }
}
