/*
 * A required firmware selection method plus an optional firmware id, which may be null.
 */
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class SelectFirmwareRequest
{
    [Required]
    public FirmwareSelectionMethod SelectionMethod { get; set; }

    public Guid? SelectedId { get; set; }
}
