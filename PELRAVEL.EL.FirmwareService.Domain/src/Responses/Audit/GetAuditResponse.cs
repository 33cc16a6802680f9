/*
 * Audit record as returned to clients. It repeats the AuditEntity fields and adds the record Id
 * and a DateTime Date, so a change to one class needs a matching change in the other.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.Audit;

public class GetAuditResponse
{
    public Guid Id { get; set; }

    public string UserEmail { get; set; }

    public Guid FirmwareId { get; set; }

    public DateTime Date { get; set; }

    public AuditAction Action { get; set; }

    public DeviceType DeviceType { get; set; }

    public FirmwareVersion Version { get; set; }

    public string Data { get; set; }
}
