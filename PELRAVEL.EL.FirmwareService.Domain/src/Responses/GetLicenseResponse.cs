/*
 * License reply with an Id and optional data text, both init-only.
 */
namespace PELRAVEL.EL.FirmwareService.Domain.Responses;

public class GetLicenseResponse
{
    public Guid Id { get; init; }

    public string? Data { get; init; }
}
