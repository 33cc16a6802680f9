/*
 * Deletes completed recording events older than the configured retention period, together with
 * their asset records. CleanAsync loads the events that qualify, along with their files and their
 * streams' files. For each event it deletes every asset record, then the event itself, and
 * commits. A failure rolls back only that event, and the loop moves on to the next one.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;

public class RecordingEventCleaner
{
    private readonly IUnitOfWork _data;
    private readonly EventCleanupConfiguration _config;
    private readonly ILogger<RecordingEventCleaner> _logger;

    public RecordingEventCleaner(IUnitOfWork data, ILogger<RecordingEventCleaner> logger, EventCleanupConfiguration config)
    {
        _data = data;
        _config = config;
        _logger = logger;
    }

    public async Task CleanAsync()
    {
        _logger.LogInformation("Starting event cleanup...");

        var intervalToKeep = _config.IntervalToKeep;
        // With an IntervalToKeep of 7 days, events completed at or before exactly seven days ago
        // qualify.
        var dateBefore = DateTime.UtcNow.Subtract(intervalToKeep);

        _logger.LogInformation("All events and related data older than {timeSpan} will be removed.", intervalToKeep);

        var specification = new RecordingEventSpecification()
            .WithCriteria(r => r.CompletionTime <= dateBefore && r.Status == Domain.Enums.RecordingEventStatus.Complete)
            .IncludeFiles().IncludeStreams();

        IEnumerable<RecordingEvent> eventsToClean = await _data.RecordingEvents.GetAllAsync(specification);

        _logger.LogInformation("Found {eventCount} events to delete from database.", eventsToClean.Count());

        foreach (var recordingEvent in eventsToClean)
        {
            try
            {
                // Asset records are deleted before the event that owns them, covering both the
                // event's own files and those under its streams.
                foreach (var file in recordingEvent.Files)
                {
                    await DeleteAssetRecord(file);
                }
                foreach (var stream in recordingEvent.Streams)
                {
                    foreach (var file in stream.Files)
                    {
                        await DeleteAssetRecord(file);
                    }
                }
                _logger.LogInformation("Deleting event {reid} from database.", recordingEvent.Reid);
                await _data.RecordingEvents.DeleteAsync(recordingEvent);

                // Committing once per event means a later failure cannot undo deletions already
                // committed for earlier events.
                await _data.CommitAsync();
            }
            catch (Exception e)
            {
                _data.Rollback();
                _logger.LogError(e, "Unexpected error occurred while cleaning up an old completed event {reid}.", recordingEvent.Reid);
            }
        }

        _logger.LogInformation("Recording event cleanup process finished.");
    }

    private async Task DeleteAssetRecord(Asset file)
    {
        _logger.LogInformation("Deleting asset file record for {fileName} from database.", file.Filename);
        await _data.Assets.DeleteAsync(file);
    }
}
