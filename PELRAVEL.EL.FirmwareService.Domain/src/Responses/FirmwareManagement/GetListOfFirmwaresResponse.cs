/*
 * Firmware items together with a TotalCount that is set separately.
 */
using System.Collections.Generic;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.FirmwareManagement;

public class GetListOfFirmwaresResponse
{
    public List<GetFirmwareResponse> Items { get; set; }

    public int TotalCount { get; set; }
}
