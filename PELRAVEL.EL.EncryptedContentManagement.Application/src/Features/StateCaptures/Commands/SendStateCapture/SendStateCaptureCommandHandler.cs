/*
 * Forwards a stored, encrypted state capture to an external state captures service and then
 * removes the local copy. Handle loads the capture and its encrypted archive, and stops early when
 * the archive is gone or the capture already has a final status. When device id rotation is on for
 * the agency, it swaps in the device id from the matching device registration. It then creates the
 * capture remotely, saves the returned id as the external reference, decrypts the archive and
 * uploads the plain data. The capture is marked Complete only when the upload returns a response.
 * Decrypt failures are recorded on the capture instead of being thrown.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.SendStateCapture
{
    public class SendStateCaptureCommandHandler : IRequestHandler<SendStateCaptureCommand, Unit>
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _data;
        private readonly IDecryptor _decryptor;
        private readonly IRequestContext _requestContext;
        private readonly IFileRepository _fileRepository;
        private readonly IZipReaderFactory _zipReaderFactory;
        private readonly IRandomKeyDecryptor _randomKeyDecryptor;
        private readonly IStateCapturesClient _stateCapturesClient;
        private readonly ILogger<SendStateCaptureCommandHandler> _logger;
        private readonly IFeatureManager _featureManager;

        public SendStateCaptureCommandHandler(
            IMapper mapper, 
            IUnitOfWork data,
            IDecryptor decryptor,
            IRequestContext requestContext,
            IFileRepository fileRepository,
            IZipReaderFactory zipReaderFactory,
            IRandomKeyDecryptor randomKeyDecryptor,
            IStateCapturesClient stateCapturesClient,
            ILogger<SendStateCaptureCommandHandler> logger,
            IFeatureManager featureManager)
        {
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _fileRepository = fileRepository ?? throw new ArgumentNullException(nameof(fileRepository));
            _zipReaderFactory = zipReaderFactory ?? throw new ArgumentNullException(nameof(zipReaderFactory));
            _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
            _randomKeyDecryptor = randomKeyDecryptor ?? throw new ArgumentNullException(nameof(randomKeyDecryptor));
            _stateCapturesClient = stateCapturesClient ?? throw new ArgumentNullException(nameof(stateCapturesClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _featureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
        }
        public async Task<Unit> Handle(SendStateCaptureCommand request, CancellationToken cancellationToken)
        {
            var stateCapture = await _data.StateCaptures.GetByIdAsync(request.StateCaptureId);

            _logger.LogInformation("Getting encrypted state capture data.");

            // The archive path is derived from the capture itself; a missing file ends the job
            // quietly with nothing changed.
            var encryptedZipFiles = await _fileRepository.GetByIdAsync(stateCapture.GetEncryptedDataFilePath());

            if (encryptedZipFiles == null)
            {
                _logger.LogInformation("State capture data not found.");
                return Unit.Value;
            }

            // Because this check follows the file lookup, a capture in a final status that still
            // has a file gets that file deleted without being sent.
            if (stateCapture.HasFinalStatus())
            {
                _logger.LogInformation("State capture has status: {Status}. Deleting data.", stateCapture.Status);

                await _fileRepository.DeleteAsync(encryptedZipFiles);

                return Unit.Value;
            }

            // With rotation on, the capture takes the DeviceId of the first registration with its
            // serial number, before it is mapped into the create request. If no registration
            // exists, an ApplicationSecurityException carrying NotFound is thrown, which leaves
            // the archive in place.
            if (_featureManager.IsDeviceIdRotationEnable(_requestContext.AgencyId))
            {
                var deviceRegistration = await _data.DeviceRegistrations.FirstOrDefaultAsync(
                    DeviceRegistrationSpecification.FindBySerialNumber(stateCapture.DeviceSerialNumber))
                    ?? throw new ApplicationSecurityException(
                        "DeviceRegistration not found for Device serial number: " + stateCapture.DeviceSerialNumber,
                        HttpStatusCode.NotFound);

                stateCapture.DeviceId = deviceRegistration.DeviceId;
            }

            var stateCaptureResponse = await SendCreateStateCaptureAsync(stateCapture);

            // The external reference id is committed before the upload starts, so it stays
            // recorded even when decryption or upload later fails.
            stateCapture = await SetStateCaptureExternalReferenceIdAsync(stateCapture, stateCaptureResponse.Id);

            // The SAS token from the create response is passed as the upload URL.
            var result = await UploadStateCaptureAsnyc(stateCapture, encryptedZipFiles, stateCaptureResponse.SasToken);

            // A null result means either decryption failed, with the error already saved on the
            // capture, or the client returned null; in both cases the capture is not marked
            // Complete.
            if (result != null)
            {
                await CompleteStateCaptureAsync(stateCapture);
            }

            // The encrypted archive is deleted whether or not the upload succeeded, so after any
            // run that reaches this point the local copy is gone.
            await _fileRepository.DeleteAsync(encryptedZipFiles);

            return Unit.Value;
        }

        private async Task<StateCapture> CompleteStateCaptureAsync(StateCapture stateCapture)
        {
            _logger.LogInformation("Completing state capture.");

            stateCapture.Status = Domain.Enums.StateCaptureStatus.Complete;
            stateCapture = await _data.StateCaptures.UpdateAsync(stateCapture);

            await _data.CommitAsync();

            return stateCapture;
        }

        private async Task<StateCapture> SetStateCaptureExternalReferenceIdAsync(StateCapture stateCapture, Guid id)
        {
            _logger.LogInformation("Updating state capture external reference id: {ExternalReferenceId}", id);

            stateCapture.ExternalReferenceId = id;
            stateCapture = await _data.StateCaptures.UpdateAsync(stateCapture);

            await _data.CommitAsync();

            return stateCapture;
        }

        /// <summary>
        /// Returns null without calling the client when decryption fails. The using declaration
        /// disposes the decrypted stream only after UploadAsync has been awaited, so the stream
        /// stays open for the whole upload.
        /// </summary>
        private async Task<StateCaptureResponse> UploadStateCaptureAsnyc(
            StateCapture stateCapture,
            Domain.Models.Files.FileEntity encryptedZipFiles,
            string uploadUrl)
        {
            using var decryptedData = await DecryptStateCaptureDataAsnyc(stateCapture, encryptedZipFiles);

            if (decryptedData == null)
            {
                return null;
            }

            var request = _mapper.Map<UploadStateCaptureRequest>(stateCapture);

            request.Data = decryptedData;
            request.UploadUrl = uploadUrl;

            return await _stateCapturesClient.UploadAsync(request);
        }

        /// <summary>
        /// The archive holds two entries: randPassword.crypt with the encrypted random key, and the
        /// capture's file name plus .crypt with the encrypted data. The random key is decrypted for
        /// the agency and the capture's KeyHash, then used to decrypt the data with AES, and the
        /// decrypted stream is handed to the caller to dispose.
        /// </summary>
        private async Task<Stream> DecryptStateCaptureDataAsnyc(StateCapture stateCapture, Domain.Models.Files.FileEntity encryptedZipFiles)
        {
            try
            {
                using var zipReader = _zipReaderFactory.CreateZipReader(encryptedZipFiles.Data);
                _logger.LogInformation("Unzipping state capture");

                var unzipedRandomKey = await zipReader.Unzip("randPassword.crypt");
                using var encryptedRandomKey = unzipedRandomKey.GetData();

                var unzipedData = await zipReader.Unzip($"{stateCapture.FileName}.crypt");
                using var encryptedData = unzipedData.GetData();

                _logger.LogInformation("Decrypting state capture");

                var randomKey = await _randomKeyDecryptor.DecryptAsync(encryptedRandomKey, _requestContext.AgencyId, stateCapture.KeyHash);
                return await _decryptor.DecryptWithAesAsync(randomKey, encryptedData);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Unable to decrypt or unzip state capture - message: {Message}", ex.Message);

                // Any exception from unzipping, from a missing entry or from either decryption
                // lands here. The capture gets a DECRYPT_ERROR error, which is saved and committed
                // at once, and the null return tells the callers to skip the upload and
                // completion.
                stateCapture.SetError("DECRYPT_ERROR", $"Unable to decrypt file {stateCapture.FileName}");
                await _data.StateCaptures.UpdateAsync(stateCapture);
                await _data.CommitAsync();

                return null;
            }
           
        }

        /// <summary>
        /// Maps the capture into a create request; the response supplies both the external id and
        /// the upload token used later in Handle.
        /// </summary>
        private async Task<StateCaptureResponse> SendCreateStateCaptureAsync(StateCapture stateCapture)
        {
            var data = _mapper.Map<CreateStateCaptureRequest>(stateCapture);

            return await _stateCapturesClient.CreateAsync(data);
        }
    }
}
