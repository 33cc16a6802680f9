/*
 * Carries a request to download one state capture's status: the capture id, the serial number of
 * the device whose stored key encrypts the result, and a Force flag that skips the final-status
 * check.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using System;
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Queries.GetStateCaptureStatus
{
    public class GetStateCaptureStatusQuery : ICommand<Stream>
    {
        public GetStateCaptureStatusQuery(Guid stateCaptureId, string deviceSerialNumber, bool force = false)
        {
            StateCaptureId = stateCaptureId;
            DeviceSerialNumber = deviceSerialNumber;
            Force = force;
        }

        public Guid StateCaptureId { get; private set; }
        public string DeviceSerialNumber { get; private set; }
        public bool Force { get; private set; }

    }
}
