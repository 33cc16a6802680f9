using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures;
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.UploadStateCapture
{
    /// <summary>
    /// Carries an encrypted capture upload. KeyHash is handed to file encryption, and TransferHash
    /// must be the MD5 of Data.
    /// </summary>
    public class UploadStateCaptureCommand : ICommand<StateCaptureDto>
    {
        public UploadStateCaptureCommand(
            System.Guid stateCaptureId,
            Stream data,
            string transferHash,
            string keyHash)
        {
            StateCaptureId = stateCaptureId;
            Data = data;
            TransferHash = transferHash;
            KeyHash = keyHash;
        }

        public System.Guid StateCaptureId { get; private set; }

        /// <summary>
        /// The handler reads this stream when saving the file, so it must still be open and
        /// readable when the command is handled.
        /// </summary>
        public Stream Data { get; private set; }

        public string TransferHash { get; private set; }
        public string KeyHash { get; private set; }
    }
}
