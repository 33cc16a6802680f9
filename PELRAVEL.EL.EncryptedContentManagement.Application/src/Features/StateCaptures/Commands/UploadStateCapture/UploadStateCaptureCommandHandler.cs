using Hangfire;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Mappings;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Helpers;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.UploadStateCapture
{
    /// <summary>
    /// Saves the uploaded capture, encrypts it at rest, queues the forward job and marks the
    /// capture Staged, all inside one ambient transaction.
    /// </summary>
    public class UploadStateCaptureCommandHandler : IRequestHandler<UploadStateCaptureCommand, StateCaptureDto>
    {
        private readonly IUnitOfWork _data;
        private readonly IFileRepository _fileRepository;
        private readonly IBackgroundJobClient _backgroundJobClient;
        private readonly IHasher _hasher;
        private readonly IMapper _mapper;
        private readonly ILogger<UploadStateCaptureCommandHandler> _logger;
        public UploadStateCaptureCommandHandler(
            IUnitOfWork data, IFileRepository fileRepository, IBackgroundJobClient backgroundJobClient, IHasher hasher, IMapper mapper, ILogger<UploadStateCaptureCommandHandler> logger)
        {
            _data = data ?? throw new System.ArgumentNullException(nameof(data));
            _fileRepository = fileRepository ?? throw new System.ArgumentNullException(nameof(fileRepository));
            _backgroundJobClient = backgroundJobClient ?? throw new System.ArgumentNullException(nameof(backgroundJobClient));
            _hasher = hasher ?? throw new System.ArgumentNullException(nameof(hasher));
            _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
        }

        public async Task<StateCaptureDto> Handle(UploadStateCaptureCommand request, CancellationToken cancellationToken)
        {
            // The transfer hash is the MD5 of the uploaded bytes, as for assets; case is ignored.
            if (!request.TransferHash.Equals(_hasher.GetMD5Hash(request.Data), StringComparison.OrdinalIgnoreCase))
            {
                throw new ApplicationValidationException(
                    new[] { new ValidationFailure(nameof(request.TransferHash), "Transfer hash mismatch.") { ErrorCode = "InvalidData" } },
                    "Data", nameof(UploadStateCaptureCommand));
            }

            request.Data.Position = 0;

            // The async flow option lets the scope follow the awaits. Without it, the scope would
            // not stay current after the first await.
            using (var transactionScope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
            {
                // Loaded with tracking so the later status change is persisted. A missing id is
                // expected to be caught by the validator before this point.
                StateCapture stateCapture = await _data.StateCaptures.GetByIdAsync(request.StateCaptureId, asNoTracking: false);

                // Saved under the archive name the send job reads; the data entry inside keeps the
                // capture's own file name.
                FileEntity file = await _fileRepository.SaveAsync(new UploadFileOptions(request.Data, Path.GetFileName(stateCapture.GetEncryptedDataFilePath()), stateCapture.FolderPath));
                file.Metadata = new FileMetadata { FileName = stateCapture.FileName };

                _logger.LogInformation("Encrypting state capture file");

                await _fileRepository.EncryptAsync(file, request.KeyHash);

                // Hangfire stores only the agency id and capture id, and the job reloads the
                // record later. The enqueue does not take part in the transaction scope, so the
                // job can exist even if the commit fails.
                _backgroundJobClient.Enqueue<IStateCapturesService>(x => x.SendStateCaptureAsync(stateCapture.AgencyId, request.StateCaptureId));

                // Marking Staged here makes the Pending check in the upload validator reject any
                // repeat upload of the same capture, while the send job still forwards it.
                stateCapture.Status = EncryptedContentManagement.Domain.Enums.StateCaptureStatus.Staged;
                // The send job decrypts the random key with the EL key of this hash.
                stateCapture.KeyHash = request.KeyHash;
                await _data.StateCaptures.UpdateAsync(stateCapture);

                await _data.CommitAsync();

                // Without Complete, disposing the scope rolls the database work back.
                transactionScope.Complete();

                return _mapper.Map<StateCaptureDto>(stateCapture);
            }
        }
    }
}
