/*
 * Validates status requests, requiring a Reid that is not null, empty or whitespace.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.GetRecordingEventStatus;

using FluentValidation;

public class GetRecordingEventStatusCommandValidator : AbstractValidator<GetRecordingEventStatusCommand>
{
    public GetRecordingEventStatusCommandValidator()
    {
        RuleFor(c => c.Reid).NotEmpty();
    }
}
