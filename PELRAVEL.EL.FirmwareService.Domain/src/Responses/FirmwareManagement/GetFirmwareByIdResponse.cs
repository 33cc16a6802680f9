/*
 * Full firmware details: the URI response plus the creator, creation and update times, and the
 * GUIDs of the agencies linked to it.
 */
using System;
using System.Collections.Generic;
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.FirmwareManagement;

public class GetFirmwareByIdResponse : GetFirmwareWithUrlsResponse
{
    public string CreatedBy { get; set; }

    public DateTime CreationDate { get; set; }

    public DateTime LastUpdated { get; set; }

    public List<Guid> Agencies { get; set; }
}
