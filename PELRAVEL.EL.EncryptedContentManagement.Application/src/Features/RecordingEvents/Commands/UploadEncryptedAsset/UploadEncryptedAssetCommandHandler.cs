/*
 * Accepts an encrypted asset upload for an existing asset and hands it off to a background send.
 * The upload is checked against its transfer hash, and the asset is found by file name and Reid.
 * Inside one ambient transaction the zip is stored, the asset is set to Incomplete and flagged
 * InCurrentTransfer, and a SendAssetCommand is queued through Hangfire. The reply holds the asset
 * id and its status.
 */
using Hangfire;
using MediatR;
using FluentValidation.Results;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.SendAsset;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files;
using System.Transactions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.UploadEncryptedAsset;

public partial class UploadEncryptedAssetCommandHandler : IRequestHandler<UploadEncryptedAssetCommand, AssetDto>
{
    private readonly IUnitOfWork _data;
    private readonly IFileRepository _fileRepository;
    private readonly IBackgroundJobClient _backgroundJobClient;
    private readonly IRequestContext _requestContext;
    private readonly IHasher _hasher;

    public UploadEncryptedAssetCommandHandler(
        IUnitOfWork data,
        IFileRepository fileRepository,
        IBackgroundJobClient backgroundJobClient,
        IRequestContext requestContext,
        IHasher hasher)
    {
        _data = data ?? throw new System.ArgumentNullException(nameof(data));
        _fileRepository = fileRepository ?? throw new System.ArgumentNullException(nameof(fileRepository));
        _backgroundJobClient = backgroundJobClient ?? throw new System.ArgumentNullException(nameof(backgroundJobClient));
        _requestContext = requestContext ?? throw new System.ArgumentNullException(nameof(requestContext));
        _hasher = hasher ?? throw new System.ArgumentNullException(nameof(hasher));
    }

    /// <summary>
    /// Stores the encrypted zip where SendAssetCommandHandler reads it, marks the asset as in the
    /// current transfer and queues the send job, which decrypts it with KeyHash.
    /// </summary>
    public async Task<AssetDto> Handle(UploadEncryptedAssetCommand request, CancellationToken cancellationToken)
    {
        // The transfer hash is the MD5 of the uploaded bytes; case is ignored as for the metadata zip.
        if (!request.TransferHash.Equals(_hasher.GetMD5Hash(request.Data), StringComparison.OrdinalIgnoreCase))
        {
            // A mismatch is reported as a validation failure on TransferHash with error code
            // InvalidData, before the store is touched.
            throw new ApplicationValidationException(
                new[] { new ValidationFailure(nameof(request.TransferHash), "Transfer hash mismatch.") { ErrorCode = "InvalidData" } },
                "Data", nameof(UploadEncryptedAssetCommand));
        }

        // Hashing read the stream to its end; without rewinding, CreateAsync would store nothing
        // from the upload.
        request.Data.Position = 0;

        // Uses the same criteria as the validator's ResourceAvailability rule set, which checks
        // that such an asset exists.
        var asset = await _data.Assets.FirstOrDefaultAsync(new AssetSpecification()
            .WithCriteria(a => a.Filename == request.AssetName)
            .WithCriteria(a => a.RecordingEvent.Reid == request.Reid || a.Stream.RecordingEvent.Reid == request.Reid)
            .IncludeRecordingEvent());
        // As in SendAssetCommandHandler, the direct recording event is preferred over the
        // stream's.
        var recordingEvent = asset.RecordingEvent ?? asset.Stream.RecordingEvent;

        // Enabled async flow lets the ambient transaction follow the awaits; without Complete,
        // work enlisted in the scope is rolled back on dispose.
        using (var transactionScope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
        {
            // This id must match the name SendAssetCommandHandler builds, or the send job finds no
            // zip and stops.
            await _fileRepository.CreateAsync(new FileEntity
            {
                Id = Path.Join(recordingEvent.ResourcePath, $"{recordingEvent.Reid.Replace(":", "_")}-{asset.Filename}.zip"),
                Data = request.Data
            });

            asset.SetStatus(AssetStatusType.Incomplete);
            asset.InCurrentTransfer = true;
            await _data.Assets.UpdateAsync(asset);
            await _data.CommitAsync();

            var command = new SendAssetCommand(asset.Id, request.KeyHash);
            // Hangfire stores the command, including the key hash, as a job argument; the worker
            // later resolves IMediator and sends it with no cancellation.
            _backgroundJobClient.Enqueue<IMediator>(x => x.Send(command, CancellationToken.None));

            transactionScope.Complete();
        }

        return new AssetDto { Id = asset.Id, AssetStatusType = asset.AssetStatusType.Value };
    }
}
