/*
 * Sends a stored, encrypted asset to the external recording events API. Handle loads the asset and
 * its recording event, asks the API to create a plain or stream asset, then fetches the encrypted
 * zip stored under a path built from ResourcePath, Reid and Filename. When the create call returns
 * a response, the external id is saved, the zip's random key and data are unzipped and decrypted,
 * and the data is uploaded; if that works, the asset is completed remotely and set to
 * SentToExternalApi. A decryption failure instead records DECRYPT_ERROR on the asset. Once the zip
 * is found and no exception escapes, it is deleted whether or not the upload succeeded.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;

using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.Logger.Extensions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.SendAsset;

public class SendAssetCommandHandler : IRequestHandler<SendAssetCommand, Unit>
{
    /// <summary>
    /// Each UpdateAsync on this unit of work is followed by CommitAsync, so the external id, an
    /// error or a status change is persisted as soon as it is set.
    /// </summary>
    private readonly IUnitOfWork _data;
    private readonly IRecordingEventsClient _recordingEventsClient;
    private readonly IFileRepository _fileRepository;
    private readonly IZipReaderFactory _zipReaderFactory;
    private readonly IDecryptor _decryptor;
    private readonly IRandomKeyDecryptor _randomKeyDecryptor;
    private readonly IMapper _mapper;
    private readonly ILogger<SendAssetCommandHandler> _logger;

    public SendAssetCommandHandler(
        IUnitOfWork data,
        IRecordingEventsClient recordingEventsClient,
        IFileRepository fileRepository,
        IZipReaderFactory zipReaderFactory,
        IDecryptor decryptor,
        IRandomKeyDecryptor randomKeyDecryptor,
        IMapper mapper,
        ILogger<SendAssetCommandHandler> logger)
    {
        _data = data ?? throw new System.ArgumentNullException(nameof(data));
        _recordingEventsClient = recordingEventsClient ?? throw new System.ArgumentNullException(nameof(recordingEventsClient));
        _fileRepository = fileRepository ?? throw new System.ArgumentNullException(nameof(fileRepository));
        _zipReaderFactory = zipReaderFactory ?? throw new System.ArgumentNullException(nameof(zipReaderFactory));
        _decryptor = decryptor ?? throw new System.ArgumentNullException(nameof(decryptor));
        _randomKeyDecryptor = randomKeyDecryptor ?? throw new System.ArgumentNullException(nameof(randomKeyDecryptor));
        _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
        _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
    }

    public async Task<Unit> Handle(SendAssetCommand request, CancellationToken cancellationToken)
    {
        var asset = await _data.Assets.FirstOrDefaultAsync(AssetSpecification.New(request.AssetId).IncludeRecordingEvent());

        // A missing asset is only logged; Handle returns Unit without throwing, so the queued job
        // ends normally.
        if (asset == null)
        {
            _logger.LogInformation("Asset not found - id: {AssetId}", request.AssetId);

            return Unit.Value;
        }

        // An asset belongs either directly to a recording event or to a stream of one; the direct
        // link is used when both are set.
        var recordingEvent = asset.RecordingEvent ?? asset.Stream.RecordingEvent;

        // Every log entry written until Handle returns carries the asset id through this scope.
        using var _ = _logger.BeginScope(new Dictionary<string, object> { ["Id"] = asset.Id });

        // Stream assets and plain assets use different create endpoints; the response carries the
        // external asset id and an optional SAS token that UploadAssetAsync uses.
        CreateAssetResponse createAssetResponse = asset.IsStreamAsset() ? await this.CreateStreamAssetAsync(asset, recordingEvent.AgencyId) : await this.CreateAssetAsync(asset, recordingEvent.AgencyId);

        var encryptedZipFiles = await GetEncryptedAssetAsync(recordingEvent.ResourcePath, recordingEvent.Reid, asset.Filename);
        // A null result means no zip is stored for this asset, so nothing is updated or deleted.
        if (encryptedZipFiles is null)
        {
            _logger.LogInformation("Encrypted asset data not found");

            return Unit.Value;
        }

        if (createAssetResponse != null)
        {
            // The external id has to be on the asset before upload, because every upload route
            // below reads asset.ExternalReferenceId.Value.
            asset = await SetAssetExternalReferenceIdAsync(asset, createAssetResponse.AssetId);

            var uploadAsset = await this.UploadAssetAsync(encryptedZipFiles, asset, createAssetResponse.SasToken, recordingEvent.AgencyId, request.KeyHash);

            // A null upload result, for example after a decryption failure that has already stored
            // an error, skips remote completion and the status change.
            if (uploadAsset != null)
            {
                _logger.LogInformation("Sending complete asset");

                // Completion needs the recording event's external id; ExternalReferenceId.Value
                // throws InvalidOperationException if that nullable id has no value.
                await _recordingEventsClient.CompleteAssetAsync(recordingEvent.ExternalReferenceId.Value, asset.ExternalReferenceId.Value, recordingEvent.AgencyId);

                asset = await this.UpdateAssetStatusAsync(asset);
            }
        }
        else
        {
            // With no create response, nothing is uploaded, but the asset is still set to
            // SentToExternalApi.
            asset = await this.UpdateAssetStatusAsync(asset);
        }

        _logger.LogInformation("Deleting asset data");

        // Reached after a successful upload, after a failed decryption and when no create response
        // came back, so the stored zip is removed in each of these cases.
        await _fileRepository.DeleteAsync(encryptedZipFiles);

        return Unit.Value;
    }

    private async Task<Asset> UpdateAssetStatusAsync(Asset asset)
    {
        _logger.LogInformation("Setting asset status to SentToExternalApi");

        // The status and its commit always come after CompleteAssetAsync, so SentToExternalApi is
        // never stored before completion is sent.
        asset.SetStatus(AssetStatusType.SentToExternalApi);

        asset = await _data.Assets.UpdateAsync(asset);
        await _data.CommitAsync();

        return asset;
    }

    private async Task<Asset> SetAssetExternalReferenceIdAsync(Asset asset, System.Guid externalReferenceId)
    {
        asset.ExternalReferenceId = externalReferenceId;

        asset = await _data.Assets.UpdateAsync(asset);
        await _data.CommitAsync();

        return asset;
    }

    private async Task<FileEntity> GetEncryptedAssetAsync(string resourcePath, string reid, string assetFileName)
    {
        // Colons in the Reid become underscores; for example resourcePath "events/1", reid "a:b"
        // and file "cam.mp4" give "events/1/a_b-cam.mp4.zip" on a forward-slash platform.
        // UploadEncryptedAssetCommandHandler stores the zip under the same id.
        var fileName = Path.Join(resourcePath, $"{reid.Replace(":", "_")}-{assetFileName}.zip");

        _logger.LogInformation("Getting encrypted asset data by file name - fileName: {FileName}", fileName);

        return await _fileRepository.GetByIdAsync(fileName);
    }

    private async Task<UploadAssetResponse> UploadAssetAsync(FileEntity encryptedZipFiles, Asset asset, string sasToken, System.Guid agencyId, string keyHash)
    {
        using IZipReader zipReader = _zipReaderFactory.CreateZipReader(encryptedZipFiles.Data);

        _logger.LogInformation("Unzipping asset");

        // The zip must hold two entries: randPassword.crypt with the encrypted random key and
        // "<Filename>.crypt" with the encrypted asset data.
        var encryptedRandomKeyFile = await zipReader.Unzip("randPassword.crypt");
        using Stream encryptedRandomKey = encryptedRandomKeyFile.GetData();

        var encryptedDataFile = await zipReader.Unzip($"{asset.Filename}.crypt");
        using Stream encryptedData = encryptedDataFile.GetData();

        try
        {
            _logger.LogInformation("Decrypting asset");

            // The random key is first decrypted for this agency and key hash, then used as the AES
            // key for the data; a CryptographyException from anything in this block becomes an
            // asset error below.
            var randomKey= await _randomKeyDecryptor.DecryptAsync(encryptedRandomKey, agencyId, keyHash);
            using Stream decryptedData = await _decryptor.DecryptWithAesAsync(randomKey, encryptedData);

            // A SAS token from the create response takes precedence over both API upload routes.
            if (sasToken != null)
            {
                _logger.LogInformation("Uploading decrypted asset via SAS Token");

                return await _recordingEventsClient.UploadAssetAsync(asset.ExternalReferenceId.Value, sasToken, decryptedData);
            }

            // Stream assets upload against the stream's recording event together with its
            // StreamNumber; other assets use their direct recording event.
            if (asset.IsStreamAsset())
            {
                _logger.LogInformation("Uploading decrypted stream asset");

                return await _recordingEventsClient.UploadStreamAssetAsync(asset.Stream.RecordingEvent.ExternalReferenceId.Value, asset.ExternalReferenceId.Value, agencyId, asset.Stream.StreamNumber, decryptedData);
            }

            _logger.LogInformation("Uploading decrypted asset");

            return await _recordingEventsClient.UploadAssetAsync(asset.RecordingEvent.ExternalReferenceId.Value, asset.ExternalReferenceId.Value, agencyId, decryptedData);
        }
        catch (CryptographyException ex)
        {
            // The failure is logged as a rejected security event, the error is committed on the
            // asset, and returning null tells Handle to skip completion.
            _logger.LogSecurityWarning("Unable to decrypt asset. Updating asset status",
                Logger.Extensions.Enums.RequestResults.Rejected,
                "N/A",
                "application",
                ex);

            asset.SetError("DECRYPT_ERROR", $"Unable to decrypt file {asset.Filename}");

            asset = await _data.Assets.UpdateAsync(asset);
            await _data.CommitAsync();

            return null;
        }
    }

    private async Task<CreateAssetResponse> CreateAssetAsync(Asset asset, System.Guid agencyId)
    {
        // AutoMapper builds the request from the asset, so the mapping profile decides which asset
        // fields are sent.
        var createAssetReqest = _mapper.Map<CreateAssetRequest>(asset);

        _logger.LogInformation("Sending create asset request");

        // agencyId comes from the owning recording event and is passed with every call to the
        // recording events client.
        return await _recordingEventsClient.CreateAssetAsync(createAssetReqest, agencyId);
    }

    private async Task<CreateAssetResponse> CreateStreamAssetAsync(Asset asset, System.Guid agencyId)
    {
        var createStreamAssetReqest = _mapper.Map<CreateStreamAssetRequest>(asset);

        _logger.LogInformation("Sending create stream asset request");

        return await _recordingEventsClient.CreateStreamAssetAsync(createStreamAssetReqest, agencyId);
    }
}
