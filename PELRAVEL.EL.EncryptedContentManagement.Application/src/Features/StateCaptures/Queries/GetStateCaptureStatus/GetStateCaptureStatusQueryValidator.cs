/*
 * Validates a status query by requiring a capture id and a device serial number, and, in the
 * ResourceAvailability rule set, a stored DVR key for that serial number.
 */
using FluentValidation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Queries.GetStateCaptureStatus
{
    public class GetStateCaptureStatusQueryValidator : AbstractValidator<GetStateCaptureStatusQuery>
    {
        public GetStateCaptureStatusQueryValidator(IDvrKeyRepository dvrKeyRepository)
        {
            RuleFor(c => c.StateCaptureId)
                .NotEmpty();

            RuleFor(c => c.DeviceSerialNumber)
                .NotEmpty();

            RuleSet("ResourceAvailability", () =>
            {
                // The key lookup filters on serial number only, not on agency or capture id, and a
                // failure is reported under the name DvrKey.
                RuleFor(c => c).MustExistAsync(
                    x => new DvrKeySpecification().WithDeviceSerialNumber(x.DeviceSerialNumber),
                    dvrKeyRepository)
                    .OverridePropertyName("DvrKey");
            });
        }
    }
}
