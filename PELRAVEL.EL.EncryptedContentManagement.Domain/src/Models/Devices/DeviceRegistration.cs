/*
 * Records a device registered to an agency, with its serial number, display name, device type, and
 * firmware and configuration versions; ConfigurationId is optional.
 */
using System;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

public class DeviceRegistration : Entity
{
    public Guid AgencyId { get; set; }
    public Guid DeviceId { get; set; }
    public string SerialNumber { get; set; }
    public string FriendlyName { get; set; }
    public string ConfigVersion { get; set; }
    public Guid? ConfigurationId { get; set; }
    public string FirmwareVersion { get; set; }
    public string DeviceType { get; set; }
}
