using System;
using System.ComponentModel.DataAnnotations;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

/// <summary>
/// The class for agency registration request
/// </summary>
public class RegisterAgencyRequest
{
    /// <summary>
    /// The agency name
    /// </summary>
    [Required]
    public string TenantName { get; set; }

    /// <summary>
    /// The agency unique guid (TenantId on cloud or AgencyId in on-prem)
    /// </summary>
    [Required]
    public Guid TenantGuid { get; set; }
}
