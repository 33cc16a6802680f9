/*
 * Identifies, by id only, the stored state capture that the send handler forwards; the id is fixed
 * at construction and cannot change afterwards.
 */
using MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.SendStateCapture
{
    public class SendStateCaptureCommand : ICommand<Unit>
    {
        public SendStateCaptureCommand(Guid stateCaptureId)
        {
            StateCaptureId = stateCaptureId;
        }

        public Guid StateCaptureId { get; private set; }
    }
}
