/*
 * One published firmware entry for on-prem use: timestamps, device type, version, status,
 * intermediate flag and an encrypted-firmware reference.
 */
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using System;
using PELRAVEL.EL.FirmwareService.Domain.Common;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.FirmwareManagement.OnPrem;

public class GetPublishedFirmwareItem
{
    public Guid Id { get; set; }

    public DateTime CreationDate { get; set; }
    
    public DateTime LastUpdated { get; set; }

    /// <summary>
    /// Nullable, unlike the creation and update times.
    /// </summary>
    public DateTime? PublishedDate { get; set; }

    public DateTime? RetiredDate { get; set; }

    public DeviceType DeviceType { get; set; }

    public FirmwareVersion Version { get; set; }

    public FirmwareStatus CurrentStatus { get; set; }

    public bool IsIntermediate { get; set; }

    /// <summary>
    /// References only the encrypted file's id and creation time, not its key.
    /// </summary>
    public EncryptedPublishedFirmwareResponse EncryptedFirmware { get; set; }
}
