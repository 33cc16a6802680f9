using System.Runtime.Serialization;

namespace PELRAVEL.EL.FirmwareService.Domain.Enums
{
    /// <summary>
    /// Each EnumMember value matches its member name. Values are explicit and skip 3 and 8, so
    /// casting either of those bytes gives an unnamed value.
    /// </summary>
    public enum DeviceType : byte
    {
        /// <summary>
        /// Unknown Device
        /// </summary>
        [EnumMember(Value = "Unknown")]
        Unknown = 0,

        /// <summary>
        /// BWC 4RE Device Type
        /// </summary>
        [EnumMember(Value = "FourRe")]
        FourRe = 0x01,

        /// <summary>
        /// Vista Device Type
        /// </summary>
        [EnumMember(Value = "Vista")]
        Vista = 0x02,

        [EnumMember(Value = "G2Wear")]
        G2Wear = 0x04,

        [EnumMember(Value = "G2WFB")]
        G2WFB = 0x05,

        [EnumMember(Value = "G2TS")]
        G2TS = 0x06,

        [EnumMember(Value = "G2TSFPGA")]
        G2TSFPGA = 0x07,

        /// <summary>
        /// Value 8 is unassigned, and from here on the values are written in decimal.
        /// </summary>
        [EnumMember(Value = "VWFB")]
        VWFB = 0x09,

        /// <summary>
        /// Vista 360 Device Type
        /// </summary>
        [EnumMember(Value = "FourK360")]
        FourK360 = 10,

        /// <summary>
        /// License Update Device Type
        /// </summary>
        [EnumMember(Value = "License")]
        License = 11,

        [EnumMember(Value = "VG700")]
        VG700 = 12,

        /// <summary>
        /// VG700 Verizon LTE
        /// </summary>
        [EnumMember(Value = "VerizonLTE")]
        VerizonLTE = 13,

        /// <summary>
        /// VG700 Either GSM or CDMA
        /// </summary>
        [EnumMember(Value = "AttLTE")]
        AttLTE = 14,

        /// <summary>
        /// Generic VG700 LTE
        /// </summary>
        [EnumMember(Value = "GenericNaLTE")]
        GenericNaLTE = 15,

        /// <summary>
        /// M200
        /// </summary>
        [EnumMember(Value = "M200")]
        M200 = 16,

        /// <summary>
        /// Mobile Cloud M200
        /// </summary>
        [EnumMember(Value = "MJAY")]
        MJAY = 17,

        [EnumMember(Value = "SmartDock")]
        SmartDock = 18,

    }
}
