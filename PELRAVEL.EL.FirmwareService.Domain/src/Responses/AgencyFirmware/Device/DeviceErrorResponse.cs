/*
 * Failure envelope for device responses. The constructor fixes Status to Failure, and Errors holds
 * a nullable status code and a message for each error.
 */
using System.Collections.Generic;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware.Device;

public class DeviceErrorResponse : DeviceResponse
{
    public List<ErrorData> Errors { get; set; }

    public DeviceErrorResponse()
    {
        Status = ResponseStatus.Failure;
    }
}

public class ErrorData
{
    public int? Status { get; set; }

    public string Message { get; set; }
}
