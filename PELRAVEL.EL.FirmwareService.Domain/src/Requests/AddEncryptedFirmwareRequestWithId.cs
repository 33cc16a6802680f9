/*
 * Adds a required Id of its own to the encrypted-firmware request fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class AddEncryptedFirmwareRequestWithId: AddEncryptedFirmwareRequest
{
    [Required]
    public Guid Id { get; set; }
}
