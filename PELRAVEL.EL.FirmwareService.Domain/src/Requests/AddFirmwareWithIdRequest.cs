/*
 * Same as AddFirmwareRequest, except the caller also supplies a required Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class AddFirmwareWithIdRequest : AddFirmwareRequest
{
    [Required]
    public Guid Id { get; set; }
}
