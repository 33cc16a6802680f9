/*
 * Per-request header values; a set AgencyId becomes the tenant header.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Models.RequestOptions;

public class Headers
{
    public Guid? AgencyId { get; init; }
}
