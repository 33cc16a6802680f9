/*
 * Tracks a captured device state file through its statuses, with an optional error and the folder
 * holding its encrypted archive. SetError sets Failed and records the error.
 */
using System.IO;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using System;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;

public class StateCapture : Entity
{
    public Guid DeviceId { get; set; }
    public string? DeviceSerialNumber { get; set; }
    public string? FileName { get; set; }
    public StateCaptureStatus Status { get; set; }
    public Guid? ExternalReferenceId { get; set; }
    public StateCaptureError Error { get; set; }
    public string? FolderPath { get; set; }
    public string? KeyHash { get; set; }
    public Guid AgencyId { get; set; }

    public void SetError(string type, string message)
    {
        Status = StateCaptureStatus.Failed;
        Error = new StateCaptureError
        {
            Type = type,
            Message = message
        };
    }

    public bool HasFinalStatus()
    {
        return Status == StateCaptureStatus.Complete || Status == StateCaptureStatus.Failed;
    }

    public string GetEncryptedDataFilePath()
    {
        // Joins FolderPath with a name made of device Id, a hyphen and FileName with colons
        // replaced by underscores, so file 12:30 gives {id}-12_30.zip; a null FileName throws.
        return Path.Join(FolderPath, $"{DeviceId}-{FileName.Replace(":", "_")}.zip");
    }
}

public class StateCaptureError
{
    public string Message { get; set; }
    public string Type { get; set; }
}
