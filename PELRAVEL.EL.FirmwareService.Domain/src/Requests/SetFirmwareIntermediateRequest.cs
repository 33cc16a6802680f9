/*
 * A single init-only flag that sets whether a firmware is marked intermediate.
 */
namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class SetFirmwareIntermediateRequest
{
    public bool IsIntermediate { get; init; }
}
