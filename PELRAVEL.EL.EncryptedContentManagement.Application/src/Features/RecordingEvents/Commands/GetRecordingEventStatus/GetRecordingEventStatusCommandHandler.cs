/*
 * Reports a recording event's status by Reid. A locally stored event, loaded with its files and
 * streams, is refreshed from the external recording events service: asset statuses are copied
 * over, Unknown counts as Failed, and the event moves to Complete once the service reports it. Any
 * error during that refresh is logged, and the event is returned as stored. An event not stored
 * locally is looked up only in the external service; its response is mapped directly, or null is
 * returned when the service has nothing.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.GetRecordingEventStatus;

using AutoMapper;
using Interfaces.Clients;
using Interfaces.Context;
using Interfaces.Data;
using MediatR;
using Microsoft.Extensions.Logging;
using Models.Dtos.RecordingEvents;
using Models.Responses;
using Models.Specifications;
using Domain.Enums;
using Domain.Models.Assets;
using Domain.Models.RecordingEvents;
using Extensions;

public class GetRecordingEventStatusCommandHandler : IRequestHandler<GetRecordingEventStatusCommand, RecordingEventStatusDto>
{
    private readonly IUnitOfWork _data;
    private readonly IRecordingEventsClient _recordingEventsClient;
    private readonly IMapper _mapper;
    private readonly IRequestContext _requestContext;
    private readonly ILogger<GetRecordingEventStatusCommandHandler> _logger;

    public GetRecordingEventStatusCommandHandler(
        IUnitOfWork data,
        IRecordingEventsClient recordingEventsClient,
        IMapper mapper,
        IRequestContext requestContext,
        ILogger<GetRecordingEventStatusCommandHandler> logger)
    {
        _data = data ?? throw new ArgumentNullException(nameof(data));
        _recordingEventsClient = recordingEventsClient ?? throw new ArgumentNullException(nameof(recordingEventsClient));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<RecordingEventStatusDto> Handle(
        GetRecordingEventStatusCommand request, CancellationToken cancellationToken)
    {
        // The Reid is put in the logging scope so that every log entry for this request carries
        // it.
        using var _ = _logger.BeginScope(new Dictionary<string, object>
        {
            ["Reid"] = request.Reid
        });

        _logger.LogInformation("Get status of recording event");

        var specification =
                new RecordingEventSpecification()
                    .WithCriteria(x => x.Reid == request.Reid)
                    .IncludeFiles()
                    .IncludeStreams();
        var recordingEvent = await _data.RecordingEvents
                .FirstOrDefaultAsync(specification);

        return recordingEvent is null
            ? await HandleNotFoundRecordingEventAsync(request)
            : await HandleFoundRecordingEventAsync(recordingEvent);
    }

    private async Task<RecordingEventStatusDto> HandleFoundRecordingEventAsync(RecordingEvent recordingEvent)
    {
        // The assets are the event's own files plus every file of every stream. The sequence is
        // lazy, so each Single call below enumerates it again.
        var assets = recordingEvent.Files.Concat(recordingEvent.Streams.SelectMany(x => x.Files));
        try
        {
            _logger.LogInformation("Sending get recording event status request");

            var recordingEventStatusResponse =
                await _recordingEventsClient.GetRecordingEventStatusAsync(
                    recordingEvent.Reid, _requestContext.AgencyId);

            UpdateRecordingEventStatus(recordingEvent, assets, recordingEventStatusResponse);

            return _mapper.Map<RecordingEventStatusDto>(recordingEvent);
        }
        catch (Exception ex)
        {
            // Any failure, including a status for a file name with no local asset, is logged at
            // Information level and swallowed. Updates already applied to earlier assets remain on
            // the returned event.
            _logger.LogInformation(ex, "Failed to complete get status recording event: {Message}", ex.Message);

            return _mapper.Map<RecordingEventStatusDto>(recordingEvent);
        }
    }

    private void UpdateRecordingEventStatus(
        RecordingEvent recordingEvent, IEnumerable<Asset> assets, RecordingEventStatusResponse response)
    {
        UpdateAssetStatuses(assets, response.AssetStatuses);

        // Status only moves to Complete, never back. CompletionTime is stamped in UTC the first
        // time completion is seen, and a later Complete response leaves it unchanged.
        if (recordingEvent.Status != RecordingEventStatus.Complete
            && response.Status == RecordingEventStatus.Complete)
        {
            recordingEvent.Status = RecordingEventStatus.Complete;
            recordingEvent.CompletionTime = DateTime.UtcNow;
        }
    }

    private void UpdateAssetStatuses(IEnumerable<Asset> assets, IEnumerable<AssetStatusResponse> assetStatusResponses)
    {
        foreach (var assetStatusResponse in assetStatusResponses)
        {
            // Each reported file name must match exactly one local asset; otherwise Single throws,
            // which ends the update in the caller's catch.
            var asset = assets.Single(x => x.Filename == assetStatusResponse.FileName);
            using var _ = _logger.BeginScope(new Dictionary<string, object>
            {
                ["Id"] = asset.Id,
                ["ExternalReferenceId"] = asset.ExternalReferenceId,
                ["Filename"] = asset.Filename
            });

            // Unknown is treated as Failed; for example, an asset reported as Unknown is stored as
            // Failed with the hash mismatch error.
            var assetStatusType = assetStatusResponse.Status == AssetStatusType.Unknown
                ? AssetStatusType.Failed
                : assetStatusResponse.Status;
            // Status and error are written only on a change, so a repeated Failed report does not
            // set the error again.
            if (asset.AssetStatusType != assetStatusType)
            {
                asset.SetStatus(assetStatusType);

                if (assetStatusType == AssetStatusType.Failed)
                {
                    // Every transition into Failed records HASH_MISMATCH, including one that comes
                    // from an Unknown report.
                    asset.SetError("HASH_MISMATCH", $"File {asset.Filename} hash did not match expected hash");
                }
            }
        }
    }

    private async Task<RecordingEventStatusDto?> HandleNotFoundRecordingEventAsync(GetRecordingEventStatusCommand request)
    {
        _logger.LogInformation("Recording event not found. Sending get recording event status request");

        var recordingEventStatusResponse =
            await _recordingEventsClient.GetRecordingEventStatusAsync(
                request.Reid, _requestContext.AgencyId);

        // Null is taken to mean the service knows no event with this Reid, so the handler returns
        // null.
        if (recordingEventStatusResponse is null)
        {
            _logger.LogInformation("Recording event not found in external api");
            return null;
        }

        return _mapper.Map<RecordingEventStatusDto>(recordingEventStatusResponse);
    }
}
