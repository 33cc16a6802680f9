using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    /// <summary>
    /// Unknown has no EnumMember, so it is written by its member name. Numeric order is not
    /// lifecycle order: Pending (4) comes after Uploaded (1), so statuses cannot be ordered with
    /// &lt; or &gt;.
    /// </summary>
    public enum FirmwareStatus : byte
    {
        Unknown = 0,
        /// <summary>
        /// Firmware is uploaded
        /// </summary>
        [EnumMember(Value = "Uploaded")]
        Uploaded = 1,

        /// <summary>
        /// Firmware is official (quality tested and agency selectable)
        /// </summary>
        [EnumMember(Value = "Published")]
        Published = 2,

        /// <summary>
        /// Firmware is no longer available to agencies
        /// </summary>
        [EnumMember(Value = "Retired")]
        Retired = 3,

        /// <summary>
        /// After Uploaded
        /// </summary>
        [EnumMember(Value = "Pending")]
        Pending = 4,

        /// <summary>
        /// Processing image
        /// </summary>
        [EnumMember(Value = "Processing")]
        Processing = 5,

        /// <summary>
        /// Ready to deliver
        /// </summary>
        [EnumMember(Value = "Ready")]
        Ready = 6,

        /// <summary>
        /// An error occurred during processing, will be reprocessed
        /// </summary>
        [EnumMember(Value = "Error")]
        Error = 7,

        /// <summary>
        /// Firmware is paused
        /// </summary>
        [EnumMember(Value = "Paused")]
        Paused = 8,
    }
}
