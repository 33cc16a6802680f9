/*
 * Carries optional license data text that can be set only at initialization.
 */
namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class AddLicenseRequest
{
    public string? Data { get; init; }
}
