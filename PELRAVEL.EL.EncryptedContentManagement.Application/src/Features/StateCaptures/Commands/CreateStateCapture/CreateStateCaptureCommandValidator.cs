/*
 * Rejects create commands whose DeviceId is an empty Guid or whose FileName is null or empty;
 * DeviceSerialNumber is not checked here.
 */
using FluentValidation;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.CreateStateCapture
{
    public class CreateStateCaptureCommandValidator : AbstractValidator<CreateStateCaptureCommand>
    {
        public CreateStateCaptureCommandValidator()
        {
            RuleFor(c => c.DeviceId)
                .NotEmpty();

            RuleFor(c => c.FileName)
                .NotEmpty();
        }
    }
}
