/*
 * Holds one audit record: the acting user's email, firmware id, action, device type, version and
 * free-form data.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Common;

public class AuditEntity
{
    public string UserEmail { get; set; }

    public Guid FirmwareId { get; set; }

    public AuditAction Action { get; set; }

    public DeviceType DeviceType { get; set; }

    public FirmwareVersion Version { get; set; }

    public string Data { get; set; }
}
