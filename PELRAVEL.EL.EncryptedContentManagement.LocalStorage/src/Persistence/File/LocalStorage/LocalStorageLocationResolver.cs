/*
 * Works out the directory where content is stored. For a recording event it asks the storage
 * client for enough space to cover the event plus a per-file buffer, then builds a path under the
 * resource that was granted. For a state capture it returns a fixed folder under the data path
 * without making any external call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.LocalStorage.Models;
using Microsoft.Extensions.Logging;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.File.LocalStorage;

internal class LocalStorageLocationResolver : IStorageLocationResolver
{
    private readonly ILogger<LocalStorageLocationResolver> _logger;
    private readonly IStorageClient _storageClient;
    private readonly LocalStorageSettings _settings;

    public LocalStorageLocationResolver(
        ILogger<LocalStorageLocationResolver> logger,
        IStorageClient storageClient,
        LocalStorageSettings settings)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _storageClient = storageClient ?? throw new ArgumentNullException(nameof(storageClient));
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public async Task<string> GetStorageLocationAsync(RecordingEvent recordingEvent)
    {
        _logger.LogInformation("Getting storage location");

        // For example, 10 files with BufferPerFileInBytes 1024 give 10240 bytes of buffer, so an
        // event of 5,000,000 bytes requests 5,010,240 bytes in total.
        var bufferSpace = recordingEvent.TotalFiles * _settings.BufferPerFileInBytes;

        var storageReq = new GetStorageRequest(
            (ulong)recordingEvent.TotalEventSizeInBytes + (ulong)bufferSpace, 
            _settings.Tier, 
            _settings.StorageLocationType);

        // The agency id is passed with the request, so the space is allocated on behalf of the
        // event's agency.
        var storageRes = await _storageClient.GetStorageAsync(storageReq, recordingEvent.AgencyId);
        // For example, RootPath "/mnt", ResourcePath "vol1" and MainDirectory "main" give
        // "/mnt/vol1/main". Path.Join keeps every segment even if a later one is rooted, unlike
        // Path.Combine.
        return  Path.Join(_settings.RootPath, storageRes.ResourcePath, _settings.MainDirectory);
    }

    public Task<string> GetStorageLocationAsync(StateCapture stateCapture)
    {
        _logger.LogInformation("Getting storage location");

        // For example, DataPath "/data" and TempDirectory "tmp" give "/data/tmp/state-captures".
        return Task.FromResult(Path.Join(_settings.DataPath, _settings.TempDirectory, "state-captures"));
    }
}
