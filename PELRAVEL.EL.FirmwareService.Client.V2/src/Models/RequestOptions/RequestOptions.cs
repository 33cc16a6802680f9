/*
 * Optional per-request settings passed to the wrapper's request builders.
 */
namespace PELRAVEL.EL.FirmwareService.Client.V2.Models.RequestOptions;

public class RequestOptions
{
    public Headers Headers { get; init; }
}
