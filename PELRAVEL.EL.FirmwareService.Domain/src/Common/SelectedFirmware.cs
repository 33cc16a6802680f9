/*
 * Records which firmware an agency has chosen for one device type, by firmware id and version,
 * with a RowVersion byte array.
 */
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Common
{
    public class SelectedFirmware
    {
        public Guid AgencyId { get; set; }
        public DeviceType DeviceType { get; set; }
        public Guid FirmwareId { get; set; }
        public FirmwareVersion FirmwareVersion { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
