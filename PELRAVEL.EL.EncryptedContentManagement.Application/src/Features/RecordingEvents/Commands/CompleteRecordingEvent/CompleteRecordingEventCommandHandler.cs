/*
 * Completes a recording event identified by its Reid and returns the outcome as an encrypted zip
 * for one device, or null when there is nothing to return yet. Handle loads the local event with
 * its files and its streams' files, then takes one of three paths: normal completion, forced
 * completion, or a remote status lookup when the event is unknown locally. The completion paths
 * call the recording events client, copy the remote asset and event statuses into the local store,
 * and build a CompleteRecordingEventDto. EncryptResponseAsync then serializes that DTO to JSON,
 * encrypts it with a fresh AES key, RSA-encrypts that key with the device's public key, and zips
 * both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Constants;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CompleteRecordingEvent
{
    public class CompleteRecordingEventCommandHandler : IRequestHandler<CompleteRecordingEventCommand, Stream>
    {        
        private readonly IUnitOfWork _data;
        private readonly IRecordingEventsClient _recordingEventsClient;
        private readonly ISerializerFactory _serializerFactory;
        private readonly IZipFactory _zipFactory;
        private readonly IMapper _mapper;
        private readonly IRequestContext _requestContext;
        private readonly IEncryptor _encryptor;
        private readonly IDecryptor _decryptor;
        private readonly IRandomGenerator _randomGenerator;
        private readonly IFeatureManager _featureManager;
        private readonly ILogger<CompleteRecordingEventCommandHandler> _logger;

        public CompleteRecordingEventCommandHandler(IUnitOfWork data,
            IRecordingEventsClient recordingEventsClient,
            ISerializerFactory serializerFactory,
            IZipFactory zipFactory,
            IEncryptor encryptor, 
            IDecryptor decryptor,
            IMapper mapper,
            IRequestContext requestContext,
            IRandomGenerator randomGenerator,
            IFeatureManager featureManager,
            ILogger<CompleteRecordingEventCommandHandler> logger)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _recordingEventsClient = recordingEventsClient ?? throw new ArgumentNullException(nameof(recordingEventsClient));
            _serializerFactory = serializerFactory ?? throw new ArgumentNullException(nameof(serializerFactory));
            _zipFactory = zipFactory ?? throw new ArgumentNullException(nameof(zipFactory));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
            _randomGenerator = randomGenerator ?? throw new ArgumentNullException(nameof(randomGenerator));
            _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
            _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
            _featureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<Stream> Handle(CompleteRecordingEventCommand request, CancellationToken cancellationToken)
        {
            RecordingEvent recordingEvent = await _data.RecordingEvents.FirstOrDefaultAsync(
                new RecordingEventSpecification()
                    .WithCriteria(x => x.Reid == request.Reid)
                    .IncludeFiles()
                    .IncludeStreams());

            // The switch covers every combination of the three flags. Force only takes effect when
            // the event exists and IsVmex() is false. With IsVmex() true, a forced request goes
            // down the normal path, so the incomplete-transfer check still applies. Example: Force
            // true, event found and IsVmex false selects HandleForceCompleteRecordingEventAsync.
            CompleteRecordingEventDto completeRecordingEventDto = (request.Force, recordingEvent != null, _featureManager.IsVmex()) switch
            {
                (false, true, _) => await HandleFoundRecordingEventAsync(recordingEvent),
                (true, true, true) => await HandleFoundRecordingEventAsync(recordingEvent),
                (true, true, false) => await HandleForceCompleteRecordingEventAsync(recordingEvent),
                (_, false, _) => await HandleNotFoundRecordingEventAsync(request)
            };

            // A null DTO means the event is not ready or was not found anywhere. The caller then
            // gets a null stream, and no DVR key lookup or encryption happens.
            if (completeRecordingEventDto == null)
            {
                return null;
            }

            return await EncryptResponseAsync(completeRecordingEventDto, request.DeviceSerialNumber);
        }        
        
        /// <summary>
        /// Forced completion skips the incomplete-transfer check and the verifying checks. Any
        /// exception from the client call, the status lookup or the local status updates is logged
        /// and swallowed. The result then holds only the event mapped from the local entity, with
        /// no status taken from the remote side, so the caller still gets an encrypted response.
        /// </summary>
        private async Task<CompleteRecordingEventDto> HandleForceCompleteRecordingEventAsync(RecordingEvent recordingEvent)
        {
            // A lazy concatenation of the event's own files and every stream's files; each later
            // Any, Single or Count call enumerates it again.
            IEnumerable<Asset> assets = recordingEvent.Files.Concat(recordingEvent.Streams.SelectMany(x => x.Files));

            try
            {
                _logger.LogInformation("Sending complete recording event request");

                CompleteRecordingEventResponse completeRecordingEventResponse = await _recordingEventsClient.CompleteRecordingEventAsync(recordingEvent.ExternalReferenceId.Value, _requestContext.AgencyId, _featureManager.IsVmex());

                return await GetELRecordingEventStatus(recordingEvent, assets, completeRecordingEventResponse, true);
            }
            catch(Exception ex)
            {
                _logger.LogInformation(ex, "Failed to complete recording event");

                return new CompleteRecordingEventDto()
                {
                    Event = _mapper.Map<RecordingEventStatusDto>(recordingEvent),
                };
            }
        }

        private async Task<CompleteRecordingEventDto> HandleFoundRecordingEventAsync(RecordingEvent recordingEvent)
        {
            IEnumerable<Asset> assets = recordingEvent.Files.Concat(recordingEvent.Streams.SelectMany(x => x.Files));            
            // Completion is refused while any asset still marked Incomplete belongs to the current
            // transfer. In that case nothing is sent to the client and Handle returns null.
            if (assets.Any(x => x.AssetStatusType == AssetStatusType.Incomplete && x.InCurrentTransfer))
            {
                _logger.LogInformation("There are incomplete assets in current transfer");
                return null;
            }

            _logger.LogInformation("Sending complete recording event request");

            CompleteRecordingEventResponse completeRecordingEventResponse = await _recordingEventsClient.CompleteRecordingEventAsync(recordingEvent.ExternalReferenceId.Value, _requestContext.AgencyId, _featureManager.IsVmex());

            // With IsVmex() the completion response is used as it is: no status lookup is made and
            // no local asset or event status is updated.
            if (_featureManager.IsVmex())
            {
                return GetVmexRecordingEventStatus(recordingEvent, completeRecordingEventResponse);
            }

            return await GetELRecordingEventStatus(recordingEvent, assets, completeRecordingEventResponse, false);
        }

        /// <summary>
        /// Builds the DTO from the local entity but replaces its file list with an empty list and
        /// its status with the status from the completion response.
        /// </summary>
        private CompleteRecordingEventDto GetVmexRecordingEventStatus(RecordingEvent recordingEvent, CompleteRecordingEventResponse completeRecordingEventResponse)
        {
            CompleteRecordingEventDto completeRecordingEventDto = new()
            {
                Event = _mapper.Map<RecordingEventStatusDto>(recordingEvent)
            };

            completeRecordingEventDto.Event.Files = new List<Models.Dtos.Assets.AssetStatusDto>();
            completeRecordingEventDto.Event.Status = completeRecordingEventResponse.Status;

            return completeRecordingEventDto;
        }

        /// <summary>
        /// Asks for the remote status by Reid, writes it into the local assets and event, and only
        /// then maps the entity, so the DTO is built from the updated entity. Unless isForced is
        /// set, it returns null while any asset is still verifying. It also returns null while the
        /// remote event is Incomplete even though every remote asset is Complete and their count
        /// matches the local assets. The returned status comes from the completion response, not
        /// from the status lookup.
        /// </summary>
        private async Task<CompleteRecordingEventDto> GetELRecordingEventStatus(RecordingEvent recordingEvent, IEnumerable<Asset> assets, CompleteRecordingEventResponse completeRecordingEventResponse, bool isForced)
        {
            _logger.LogInformation("Sending get recording event status request");

            RecordingEventStatusResponse recordingEventStatusResponse = await _recordingEventsClient.GetRecordingEventStatusAsync(recordingEvent.Reid, _requestContext.AgencyId);

            // Updates our current status
            await UpdateRecordingEventStatusAsync(recordingEvent, assets, recordingEventStatusResponse);

            if (!isForced)
            {
                // Checks if there is any assets being verified
                if (AnyAssetsAreVerifying(recordingEventStatusResponse))
                {
                    return null;
                }

                // Checks if the event is incomplete and assets are completed
                if (RecordingEventIsIncompleteAndAssetsAreComplete(assets, recordingEventStatusResponse))
                {
                    return null;
                }
            }

            CompleteRecordingEventDto completeRecordingEventDto = new()
            {
                Event = _mapper.Map<RecordingEventStatusDto>(recordingEvent)
            };

            // Overrides whatever status the mapper copied from the entity.
            completeRecordingEventDto.Event.Status = completeRecordingEventResponse.Status;

            return completeRecordingEventDto;
        }

        /// <summary>
        /// Asset updates are committed first. The event status is only ever moved to Complete, and
        /// only on that transition. CompletionTime therefore records the first call in which the
        /// remote side reported Complete, and later calls do not overwrite it.
        /// </summary>
        private async Task UpdateRecordingEventStatusAsync(RecordingEvent recordingEvent, IEnumerable<Asset> assets, RecordingEventStatusResponse response)
        {
            await UpdateAssetStatusesAsync(assets, response.AssetStatuses);

            if (recordingEvent.Status != RecordingEventStatus.Complete && response.Status == RecordingEventStatus.Complete)
            {
                _logger.LogInformation("Recording event completed. Updating status");

                recordingEvent.Status = RecordingEventStatus.Complete;
                recordingEvent.CompletionTime = DateTime.UtcNow;

                await _data.RecordingEvents.UpdateAsync(recordingEvent);

                await _data.CommitAsync();
            }            
        }

        /// <summary>
        /// Every remote status must match exactly one local asset by filename; Single throws if
        /// none or several match, which stops the loop. Changed assets are updated one by one and
        /// committed together at the end. The commit runs even when nothing changed or the status
        /// list is empty.
        /// </summary>
        private async Task UpdateAssetStatusesAsync(
            IEnumerable<Asset> assets,
            IEnumerable<AssetStatusResponse> assetStatusResponses)
        {
            foreach (AssetStatusResponse assetStatusResponse in assetStatusResponses)
            {
                Asset asset = assets.Single(x => x.Filename == assetStatusResponse.FileName);
                using (_logger.BeginScope(new Dictionary<string, object>
                {
                    ["Id"] = asset.Id,
                    ["ExternalReferenceId"] = asset.ExternalReferenceId,
                    ["Filename"] = asset.Filename,
                }))
                {
                    // A remote Incomplete is stored locally as Failed, and other statuses are
                    // copied unchanged. Example: remote Incomplete with local Verifying gives
                    // Failed plus the HASH_MISMATCH error, while remote Complete with local
                    // Complete writes nothing.
                    AssetStatusType assetStatusType = assetStatusResponse.Status == AssetStatusType.Incomplete ? AssetStatusType.Failed : assetStatusResponse.Status;

                    if (asset.AssetStatusType != assetStatusType)
                    {
                        _logger.LogInformation("Updating asset status - status: {Status}", assetStatusType);
                        asset.SetStatus(assetStatusType);

                        if (assetStatusType == AssetStatusType.Failed)
                        {
                            asset.SetError("HASH_MISMATCH", $"File {asset.Filename} hash did not match expected hash");
                        }

                        await _data.Assets.UpdateAsync(asset);
                    }
                }
            }

            await _data.CommitAsync();
        }

        /// <summary>
        /// Used whenever the Reid has no local event, whatever Force is. The remote status response
        /// is mapped straight into the DTO. A null response yields null, so Handle returns no
        /// stream.
        /// </summary>
        private async Task<CompleteRecordingEventDto> HandleNotFoundRecordingEventAsync(CompleteRecordingEventCommand request)
        {
            _logger.LogInformation("Recording event not found. Sending get recording event status request");

            RecordingEventStatusResponse recordingEventStatusResponse = await _recordingEventsClient.GetRecordingEventStatusAsync(request.Reid, _requestContext.AgencyId);

            if (recordingEventStatusResponse == null)
            {
                _logger.LogInformation("Recording event not found in external api");
                return null;
            }
                
            RecordingEventStatusDto eventStatusDto = _mapper.Map<RecordingEventStatusDto>(recordingEventStatusResponse);
                        
            return new CompleteRecordingEventDto()
            {
                Event = eventStatusDto,
            };
        }

        /// <summary>
        /// Hybrid encryption for one device. The device's public key is stored AES-encrypted in its
        /// DVR key record and decrypted here. A random Base64 AES key encrypts the JSON, and that
        /// key is itself RSA-encrypted with the public key. The zip holds the encrypted status JSON
        /// and randPassword.crypt. A missing DVR key throws ServiceApplicationException with code
        /// NotFound.
        /// </summary>
        private async Task<Stream> EncryptResponseAsync(CompleteRecordingEventDto completeRecordingEventDto, string deviceSerialNumber)
        {
            _logger.LogInformation("Encrypting recording event status response");

            DvrKey dvrKey = await _data.DvrKeys.FirstOrDefaultAsync(
                new DvrKeySpecification()
                .WithDeviceSerialNumber(deviceSerialNumber));
            if (dvrKey is null)
            {
                throw new ServiceApplicationException("'Dvr Key' not found.", "NotFound");
            }

            // get our pre-known public key
            string pubKey = await _decryptor.DecryptWithAesAsync(dvrKey.EncryptedPublicKey);

            // generate our secret string (aes key)            
            string randomKey = _randomGenerator.GenerateBase64String();

            // generate: randPassword.crypt
            // This is an RSA encrypted secret that only the device holder can decrypt using its private key
            using Stream encryptedRandomKey = await _encryptor.EncryptWithRsaAsync(pubKey, randomKey);

            // serialize the Recording Event Status (encapsulating CompleteRecordingEventResponse)
            ISerializer serializer = _serializerFactory.Create("application/json");
            string json = await serializer.SerializeAsync(completeRecordingEventDto);

            // encrypt the Recording Event Status with our random key
            string encryptedJson = await _encryptor.EncryptWithAesAsync(randomKey, json);

            // Colons in the Reid are replaced with underscores before the entry name is built; for
            // example, a Reid of "ab:cd" becomes "ab_cd". The using declarations dispose both
            // entries and the RSA stream when the method returns, after CreateAsync has been
            // awaited.
            using var recordingEventStatusZipEntry = new ZipEntry(ZipFileNames.EncryptedStatusJson(completeRecordingEventDto.Event.Reid.Replace(":", "_")), encryptedJson);
            using var randomKeyZipEntry = new ZipEntry("randPassword.crypt", encryptedRandomKey);
            return await _zipFactory.CreateAsync(recordingEventStatusZipEntry, randomKeyZipEntry);
        }

        /// <summary>
        /// True only when the remote event is Incomplete, every remote asset status is Complete,
        /// and the remote list has as many entries as there are local assets. Example: 3 remote
        /// statuses, all Complete, with 3 local assets gives true and the caller returns null,
        /// while 4 local assets gives false. An empty remote list with no local assets also gives
        /// true, since All holds on an empty list.
        /// </summary>
        private static bool RecordingEventIsIncompleteAndAssetsAreComplete(IEnumerable<Asset> assets, RecordingEventStatusResponse recordingEventStatusResponse)
        {
            if (recordingEventStatusResponse.Status == RecordingEventStatus.Incomplete)
            {
                if (recordingEventStatusResponse.AssetStatuses.All(x => x.Status == AssetStatusType.Complete))
                {
                    if (recordingEventStatusResponse.AssetStatuses.Count == assets.Count())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True if at least one remote asset is still Verifying; the non-forced path then returns
        /// null.
        /// </summary>
        private static bool AnyAssetsAreVerifying(RecordingEventStatusResponse recordingEventStatusResponse)
        {
            return recordingEventStatusResponse.AssetStatuses.Any(x => x.Status == AssetStatusType.Verifying);
        }
    }
}
