/*
 * Request data for creating a state capture, naming the device and the capture file; the handler
 * matches existing captures on DeviceSerialNumber and FileName within the caller's agency.
 */
using System;
using MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.CreateStateCapture
{
    public class CreateStateCaptureCommand : ICommand<StateCaptureDto>
    {
        public Guid DeviceId { get; private set; }
        public string FileName { get; private set; }
        public string DeviceSerialNumber { get; set; }

        public CreateStateCaptureCommand()
        { }
    }
}
