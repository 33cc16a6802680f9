/*
 * Wraps a sequence of Agency entries for a dropdown list.
 */
using System.Collections.Generic;
using PELRAVEL.EL.FirmwareService.Domain.Common;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.Dropdown;

public class GetListOfAgencies
{
    public IEnumerable<Agency> Agencies { get; set; }
}
