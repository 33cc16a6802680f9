using System.Collections.Generic;
using PELRAVEL.EL.FirmwareService.Domain.Common;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.Dropdown;

/// <summary>
/// The class for the response when getting agencies list on cloud env
/// </summary>
public class CloudAgenciesList
{
    /// <summary>
    /// List of agencies (with id)
    /// </summary>
    public List<Agency> Agencies { get; set; }
}
