using System;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Common;

/// <summary>
/// The class for the agency data
/// </summary>
public class Agency
{
    /// <summary>
    /// Agency unique guid
    /// </summary>
    public Guid AgencyId { get; set; }

    /// <summary>
    /// Agency name
    /// </summary>
    public string AgencyName { get; set; }

    /// <summary>
    /// This property should'n be used to check if environment is on-prem, use IsOnPrem property instead of this
    /// </summary>
    public EnvironmentType AgencyType { get; set; }
}
