/*
 * Immutable MediatR request to complete a recording event by its Reid and get back an encrypted
 * stream for the device with the given serial number.
 */
using System.IO;
using MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CompleteRecordingEvent
{
    public class CompleteRecordingEventCommand : ICommand<Stream>
    {
        public CompleteRecordingEventCommand(string reid, string deviceSerialNumber, bool force = false)
        {
            Reid = reid;
            DeviceSerialNumber = deviceSerialNumber;
            Force = force;
        }

        public string Reid { get; private set; }

        public string DeviceSerialNumber { get; private set; }

        /// <summary>
        /// When true, the handler skips its readiness checks, but only if IsVmex() is false and the
        /// event exists locally.
        /// </summary>
        public bool Force { get; private set; }
    }
}
