/*
 * Base device envelope with a status and a correlation id; the generic subclass sets Status to
 * Success and carries a typed payload.
 */
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware.Device;

public class DeviceResponse
{
    public ResponseStatus Status { get; set; }

    public string CorrelationId { get; set; }
}

public class DeviceSuccessResponse<T>: DeviceResponse
{
    public T Data { get; set; }

    public DeviceSuccessResponse()
    {
        Status = ResponseStatus.Success;
    }
}
