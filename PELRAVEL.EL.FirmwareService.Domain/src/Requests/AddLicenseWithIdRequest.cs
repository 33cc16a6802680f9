/*
 * License request with a caller-supplied Id; the Id has no Required attribute.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class AddLicenseWithIdRequest : AddLicenseRequest
{
    public Guid Id { get; init; }
}
