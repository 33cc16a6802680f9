/*
 * Validates a device configuration query. DeviceId and DeviceSerialNumber must always be
 * non-empty. The "ResourceAvailability" rule set also requires a stored DvrKey for the serial
 * number. FluentValidation runs named rule sets only when the caller asks for them.
 */
using System;
using FluentValidation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Queries.GetDeviceConfiguration
{
    public class GetDeviceConfigurationQueryValidator : AbstractValidator<GetDeviceConfigurationQuery>
    {
        private readonly IDvrKeyRepository _dvrKeyRepository;

        public GetDeviceConfigurationQueryValidator(IDvrKeyRepository dvrKeyRepository)
        {
            _dvrKeyRepository = dvrKeyRepository ?? throw new ArgumentNullException(nameof(dvrKeyRepository));

            RuleFor(q => q.DeviceId).NotEmpty();
            RuleFor(q => q.DeviceSerialNumber).NotEmpty();

            RuleSet("ResourceAvailability", () =>
            {
                // Any failure is reported under the property name "DvrKey", not under the field
                // that was checked.
                RuleFor(c => c)
                    .MustExistAsync(x =>
                        new DvrKeySpecification().WithDeviceSerialNumber(x.DeviceSerialNumber), _dvrKeyRepository)
                    .OverridePropertyName(nameof(DvrKey));
            });
        }

    }
}
