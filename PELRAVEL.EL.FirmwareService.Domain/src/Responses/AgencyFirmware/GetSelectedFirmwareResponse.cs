using PELRAVEL.EL.FirmwareService.Domain.Enums;
using System;
using System.Collections.Generic;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware;

/// <summary>
/// The class for the response when getting firmware selection info
/// </summary>
public class GetSelectedFirmwareResponse
{
    /// <summary>
    /// Currently active selection method for a firmware version
    /// </summary>
    public FirmwareSelectionMethod SelectionMethod { get; set; }

    /// <summary>
    /// Optional GUID of a firmware that is set by a user
    /// </summary>
    public Guid? Selected { get; set; }

    /// <summary>
    /// Optional GUID of a firmware that is selected by the SyriRio
    /// </summary>
    public Guid? SelectedBySyririo { get; set; }

    /// <summary>
    /// List of all available firmware information
    /// </summary>
    public IEnumerable<GetFirmwareResponse> Data { get; set; }
}
