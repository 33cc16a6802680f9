/*
 * Validates the officer-list query: the configuration ID and the device serial number must both be
 * non-empty, and the ResourceAvailability rule set also requires a stored DVR key for that serial
 * number. Rules in a named rule set run only when that set is requested.
 */
using FluentValidation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Configurations.Queries.GetConfigurationOfficers;

public class GetConfigurationOfficersQueryValidator : AbstractValidator<GetConfigurationOfficersQuery>
{
    private readonly IDvrKeyRepository _dvrKeyRepository;

    public GetConfigurationOfficersQueryValidator(IDvrKeyRepository dvrKeyRepository)
    {
        _dvrKeyRepository = dvrKeyRepository ?? throw new ArgumentNullException(nameof(dvrKeyRepository));

        RuleFor(q => q.DeviceConfigurationId)
            .NotEmpty();

        RuleFor(q => q.DeviceSerialNumber)
            .NotEmpty();

        RuleSet("ResourceAvailability", () =>
        {
            // The whole query is the rule target so the specification can read the serial number;
            // failures are reported under the name "DvrKey" with error code "NotFound".
            RuleFor(c => c)
                .MustExistAsync(
                    x => new DvrKeySpecification().WithDeviceSerialNumber(x.DeviceSerialNumber),
                    _dvrKeyRepository)
                .OverridePropertyName("DvrKey");
        });
    }
}
