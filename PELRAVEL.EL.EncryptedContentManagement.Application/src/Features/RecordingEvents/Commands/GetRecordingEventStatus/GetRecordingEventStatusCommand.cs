/*
 * Carries one recording event identifier, Reid, as a command whose reply is a
 * RecordingEventStatusDto; Reid is set once in the constructor and cannot change afterwards.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.GetRecordingEventStatus;

public class GetRecordingEventStatusCommand : ICommand<RecordingEventStatusDto>
{
    public GetRecordingEventStatusCommand(string reid)
    {
        Reid = reid;
    }
    public string Reid { get; private set; }
}
