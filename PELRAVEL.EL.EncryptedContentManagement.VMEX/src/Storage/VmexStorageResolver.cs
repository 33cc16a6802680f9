/*
 * Resolves on-disk folders for recording events and state captures without looking at the item
 * passed in, so every item of a kind goes to the same folder under the configured data path and
 * temp directory.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.LocalStorage.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.VMEX.Storage;

public class VmexStorageResolver : IStorageLocationResolver
{
    private readonly LocalStorageSettings _settings;

    public VmexStorageResolver(LocalStorageSettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public Task<string> GetStorageLocationAsync(RecordingEvent recordingEvent)
    {
        // Path.Join only concatenates with separators, so DataPath C:\data and TempDirectory tmp
        // give C:\data\tmp\recording-events, and unlike Combine a rooted TempDirectory does not
        // discard DataPath.
        return Task.FromResult(Path.Join(_settings.DataPath, _settings.TempDirectory, "recording-events"));
    }

    public Task<string> GetStorageLocationAsync(StateCapture stateCapture)
    {
        return Task.FromResult(Path.Join(_settings.DataPath, _settings.TempDirectory, "state-captures"));
    }
}
