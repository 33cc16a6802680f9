/*
 * Reports a synchronization status type for one firmware id and version, together with free-text
 * message and stack trace strings.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class SynchronizationStatusRequest
{
    public Guid FirmwareId { get; set; }

    public FirmwareVersion FirmwareVersion { get; set; }

    public SynchronizationStatusType StatusType { get; set; }

    public string Message { get; set; }

    public string StackTrace { get; set; }
}
