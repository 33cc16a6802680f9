/*
 * Firmware metadata as returned, with Id, current status and intermediate flag; several other
 * response types derive from it.
 */
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using Validation;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses;

public class GetFirmwareResponse : Firmware
{
    public Guid Id { get; set; }

    public FirmwareStatus CurrentStatus { get; set; }

    public bool IsIntermediate { get; set; }
}
