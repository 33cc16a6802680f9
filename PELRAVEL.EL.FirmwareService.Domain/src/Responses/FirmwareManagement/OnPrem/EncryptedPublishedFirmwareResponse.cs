/*
 * Minimal encrypted-firmware reference holding only its id and creation time.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.FirmwareManagement.OnPrem;

public class EncryptedPublishedFirmwareResponse
{
    public Guid Id { get; set; }

    public DateTime CreatedOn { get; set; }
}
