/*
 * Rejects a completion request whose Reid or DeviceSerialNumber is null, empty or whitespace;
 * Force is not checked.
 */
using FluentValidation;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CompleteRecordingEvent
{
    public class CompleteRecordingEventCommandValidator : AbstractValidator<CompleteRecordingEventCommand>
    {
        public CompleteRecordingEventCommandValidator()
        {
            RuleFor(c => c.Reid).NotEmpty();
            RuleFor(c => c.DeviceSerialNumber).NotEmpty();
        }
    }
}
