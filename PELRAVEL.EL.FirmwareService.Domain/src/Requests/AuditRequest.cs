/*
 * Audit log entry request made of a Microsoft logging level and a required message.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Logging;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class AuditRequest
{
    [Required]
    public LogLevel LogLevel { get; set; }

    [Required]
    public string Message { get; set; }
}
