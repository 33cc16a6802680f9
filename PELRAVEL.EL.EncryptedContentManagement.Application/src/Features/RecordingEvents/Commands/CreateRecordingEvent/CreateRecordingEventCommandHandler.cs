/*
 * Creates a recording event from an uploaded, encrypted metadata zip, or finishes one left
 * Incomplete. Handle looks the event up by Reid with its files and streams. A new event is parsed
 * from the zip, registered with the external recording events service, and then stored with the
 * returned external id. An Incomplete event is registered again, and its assets' InCurrentTransfer
 * flags are copied from the freshly parsed metadata. Parsing decrypts a random key, uses it to
 * AES-decrypt the JSON metadata, and takes the device id from a device registration lookup or from
 * the command, depending on a per-agency feature flag.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CreateRecordingEvent;

using AutoMapper;
using Exceptions;
using Domain.Enums;
using Domain.Models.Assets;
using Interfaces.Clients;
using Interfaces.Context;
using Interfaces.Data;
using Interfaces.Serialization;
using Interfaces.FileCompression;
using Interfaces.Cryptography;
using MediatR;
using Microsoft.Extensions.Logging;
using Models.Dtos.RecordingEvents;
using Models.Requests;
using Models.Responses;
using Models.Specifications;
using Domain.Models.RecordingEvents;
using System.Net;
using Extensions;
using Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

public class CreateRecordingEventCommandHandler : IRequestHandler<CreateRecordingEventCommand, RecordingEventDto>
{
    private readonly IZipReaderFactory _zipReaderFactory;
    private readonly IDecryptor _decryptor;
    private readonly IDeserializerFactory _deserializerFactory;
    private readonly IUnitOfWork _data;
    private readonly IRecordingEventsClient _recordingEventsClient;
    private readonly IStorageLocationResolver _storageLocationResolver;
    private readonly IMapper _mapper;
    private readonly IRequestContext _requestContext;
    private readonly ILogger<CreateRecordingEventCommandHandler> _logger;
    private readonly IRandomKeyDecryptor _randomKeyDecryptor;
    private readonly IFeatureManager _featureManager;

    public CreateRecordingEventCommandHandler(
        IZipReaderFactory zipReaderFactory,
        IDecryptor decryptor,
        IDeserializerFactory deserializerFactory,
        IUnitOfWork data,
        IRecordingEventsClient recordingEventsClient,
        IStorageLocationResolver storageLocationResolver,
        IMapper mapper,
        IRequestContext requestContext,
        IRandomKeyDecryptor randomKeyDecryptor,
        ILogger<CreateRecordingEventCommandHandler> logger,
        IFeatureManager featureManager)
    {
        // Every dependency is required, so a missing registration fails when the handler is
        // constructed rather than on the first request.
        _zipReaderFactory = zipReaderFactory ?? throw new ArgumentNullException(nameof(zipReaderFactory));
        _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
        _deserializerFactory = deserializerFactory ?? throw new ArgumentNullException(nameof(deserializerFactory));
        _data = data ?? throw new ArgumentNullException(nameof(data));
        _recordingEventsClient = recordingEventsClient ??
                                 throw new ArgumentNullException(nameof(recordingEventsClient));
        _storageLocationResolver = storageLocationResolver ??
                                   throw new ArgumentNullException(nameof(storageLocationResolver));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
        _randomKeyDecryptor = randomKeyDecryptor ?? throw new ArgumentNullException(nameof(randomKeyDecryptor));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _featureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
    }

    public async Task<RecordingEventDto> Handle(CreateRecordingEventCommand request, CancellationToken cancellationToken)
    {
        using var _ = _logger.BeginScope("Creating recording event");

        // Files and streams are loaded with the event because the Incomplete path walks them to
        // update InCurrentTransfer.
        var specification =
                new RecordingEventSpecification()
                    .WithCriteria(r => r.Reid == request.Reid)
                    .IncludeFiles()
                    .IncludeStreams();
        var recordingEvent = await _data.RecordingEvents
                .FirstOrDefaultAsync(specification);

        // Stays null when the event is already Complete or has any other status, so null is
        // returned in those cases and the external service is not called.
        RecordingEventDto? createdRecordingEvent = null;

        if (recordingEvent is null)
        {
            createdRecordingEvent = await HandleNotFoundRecordingEventAsync(request);
        }
        // Incomplete
        else if (recordingEvent.Status == RecordingEventStatus.Incomplete)
        {
            createdRecordingEvent = await HandleIncompleteRecordingEventAsync(request, recordingEvent);
        }
        else if (recordingEvent.Status == RecordingEventStatus.Complete)
        {
            _logger.LogInformation("Complete recording event found");
        }

        return createdRecordingEvent!;
    }

    private async Task<RecordingEventDto> HandleIncompleteRecordingEventAsync(
        CreateRecordingEventCommand request, RecordingEvent existedRecordingEvent)
    {
        _logger.LogInformation("Incomplete recording event found");

        // The parsed event is not stored; it only supplies the current InCurrentTransfer flags,
        // while the external request is built from the stored event.
        var updatedRecordingEvent = await ParseRecordingEventMetadataAsync(request);

        var recordingEventResponse = await SendCreateRecordingEventRequest(existedRecordingEvent);
        // The new external id is set before UpdateAssetsAttachmentToCurrentTransferAsync, whose
        // CommitAsync is the only commit on this path.
        existedRecordingEvent.ExternalReferenceId = recordingEventResponse!.RecordingEventId;

        await UpdateAssetsAttachmentToCurrentTransferAsync(existedRecordingEvent, updatedRecordingEvent);

        return _mapper.Map<RecordingEventDto>(existedRecordingEvent);
    }

    private async Task<RecordingEventDto?> HandleNotFoundRecordingEventAsync(CreateRecordingEventCommand request)
    {
        _logger.LogInformation("Recording event not found");

        var recordingEvent = await ParseRecordingEventMetadataAsync(request);
        // AgencyId comes from the request context, not from the metadata, and is set before the
        // storage location is resolved, since the resolver receives the whole event.
        recordingEvent.AgencyId = _requestContext.AgencyId;
        recordingEvent.ResourcePath = await _storageLocationResolver.GetStorageLocationAsync(recordingEvent);
        
        var recordingEventResponse = await SendCreateRecordingEventRequest(recordingEvent);
        // A null response is treated as an event the external service already holds as completed:
        // nothing is stored and null is returned.
        if (recordingEventResponse is null)
        {
            _logger.LogInformation("Recording event is already completed");
            return null;
        }

        recordingEvent.ExternalReferenceId = recordingEventResponse.RecordingEventId;

        _logger.LogInformation("Creating recording event - externalReferenceId: {ExternalReferenceId}", recordingEvent.ExternalReferenceId);
        // The event is persisted only after the external id is known, so an external call that
        // throws leaves no local row.
        recordingEvent = await _data.RecordingEvents.CreateAsync(recordingEvent);
        await _data.CommitAsync();

        return _mapper.Map<RecordingEventDto>(recordingEvent);
    }

    private async Task<RecordingEvent> ParseRecordingEventMetadataAsync(CreateRecordingEventCommand request)
    {
        _logger.LogInformation("Parsing recording event metadata");

        try
        {
            using var zipReader = _zipReaderFactory.CreateZipReader(request.MetadataZip);

            var unzipedFile = await zipReader.Unzip("randPassword.crypt");

            using var encryptedRandomKey = unzipedFile.GetData();

            // Colons in the Reid become underscores in the entry name; for example, Reid a:b:c is
            // looked up as a_b_c.json.crypt.
            unzipedFile = await zipReader.Unzip(request.Reid.Replace(":", "_") + ".json.crypt");

            var encryptedMetadata = unzipedFile.GetStringData();

            // The random key is decrypted using the command's KeyHash and then serves as the AES
            // key for the metadata text.
            var randomKey = await _randomKeyDecryptor.DecryptAsync(encryptedRandomKey, request.KeyHash);

            var decryptedMetadata = await _decryptor.DecryptWithAesAsync(randomKey, encryptedMetadata);

            var deserializer = _deserializerFactory.Create("application/json");

            var recordingEvent = await deserializer.DeserializeAsync<RecordingEvent>(decryptedMetadata);
            // With device id rotation enabled for the agency, the device id comes from the stored
            // registration for the serial number, and the command's Deviceid is ignored; otherwise
            // both values come from the command. In both branches the command's serial number
            // overwrites the one in the metadata.
            if (_featureManager.IsDeviceIdRotationEnable(_requestContext.AgencyId))
            {
                // A missing registration throws ApplicationSecurityException with NotFound, which
                // the catch filter lets through unwrapped.
                var deviceRegistration = await _data.DeviceRegistrations.FirstOrDefaultAsync(
                    DeviceRegistrationSpecification.FindBySerialNumber(request.DeviceSerialNumber))
                    ?? throw new ApplicationSecurityException($"DeviceRegistration not found for Device serial number: { request.DeviceSerialNumber}", HttpStatusCode.NotFound);

                recordingEvent.DeviceId = deviceRegistration.DeviceId;
                recordingEvent.DeviceSerialNumber = request.DeviceSerialNumber;
            }
            else
            {
                recordingEvent.DeviceSerialNumber = request.DeviceSerialNumber;
                recordingEvent.DeviceId = request.Deviceid;
            }        

            return recordingEvent;
        }
        catch (Exception ex) when (ex is not ApplicationSecurityException)
        {
            // Any other exception, whether from unzipping, decrypting, deserializing or the
            // registration query, is rethrown as ServiceApplicationException with code InvalidData
            // and the original as the inner exception.
            throw new ServiceApplicationException("Invalid metadata zip file.", "InvalidData", ex);
        }
    }

    private async Task<CreateRecordingEventResponse?> SendCreateRecordingEventRequest(RecordingEvent recordingEvent)
    {
        _logger.LogInformation("Sending create recording event");

        var createRecordingEventRequest = _mapper.Map<CreateRecordingEventRequest>(recordingEvent);
        // DeviceGuid is set after mapping, so it holds the device id chosen during parsing
        // whatever the mapping does with it.
        createRecordingEventRequest.DeviceGuid = recordingEvent.DeviceId;

        // May return null; HandleNotFoundRecordingEventAsync treats null as an already completed
        // event.
        return await _recordingEventsClient.CreateRecordingEventAsync(createRecordingEventRequest);
    }

    private async Task UpdateAssetsAttachmentToCurrentTransferAsync(
        RecordingEvent existedRecordingEvent, RecordingEvent updatedRecordingEvent)
    {
        if (existedRecordingEvent.Files != null)
        {
            foreach (var existedAsset in existedRecordingEvent.Files)
            {
                // Each stored file must match exactly one parsed file by Filename. Single throws
                // if there is none or more than one, and because this runs outside the parsing try
                // block, that exception is not wrapped.
                var updatedAsset = updatedRecordingEvent.Files.Single(x => x.Filename == existedAsset.Filename);

                existedAsset.InCurrentTransfer = updatedAsset.InCurrentTransfer;
            }
        }

        if (existedRecordingEvent.Streams != null)
        {
            foreach (var existedStream in existedRecordingEvent.Streams)
            {
                // Streams are matched by StreamNumber and their files by Filename, with the same
                // exactly-one rule.
                var updatedStream = updatedRecordingEvent.Streams
                    .Single(x => x.StreamNumber == existedStream.StreamNumber);

                if (existedStream.Files != null)
                {
                    foreach (var existedAsset in existedStream.Files)
                    {
                        var updatedAsset = updatedStream.Files.Single(x => x.Filename == existedAsset.Filename);
                        existedAsset.InCurrentTransfer = updatedAsset.InCurrentTransfer;
                    }
                }
            }
        }

        // A single commit, made after all flags are copied.
        await _data.CommitAsync();
    }
}
