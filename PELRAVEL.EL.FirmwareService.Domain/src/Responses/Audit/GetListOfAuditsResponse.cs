/*
 * A list of audits and a TotalCount that is set independently of the list.
 */
using System.Collections.Generic;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.Audit;

public class GetListOfAuditsResponse
{
    public int TotalCount { get; set; }

    public List<GetAuditResponse> AuditList { get; set; }
}
