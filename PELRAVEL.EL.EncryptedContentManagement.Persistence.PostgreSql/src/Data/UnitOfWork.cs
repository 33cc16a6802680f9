/*
 * Collects the scoped repositories behind one IUnitOfWork and commits or discards tracked changes
 * through the EcmContext it is given.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data;

internal class UnitOfWork : IUnitOfWork
{
    private readonly EcmContext _context;

    public UnitOfWork(
        EcmContext context,
        IRecordingEventRepository recordingEventRepository,
        IAssetRepository assetRepository,
        IDvrKeyRepository dvrKeyRepository,
        IElKeyRepository elKeyRepository,
        IStateCaptureRepository stateCaptureRepository,
        IDeviceRegistrationRepository deviceRegistrationRepository
                )
    {
        _context = context;
        RecordingEvents = recordingEventRepository;
        Assets = assetRepository;
        DvrKeys = dvrKeyRepository;
        ElKeys = elKeyRepository;
        StateCaptures = stateCaptureRepository;
        DeviceRegistrations = deviceRegistrationRepository;
    }

    public IRecordingEventRepository RecordingEvents { get; }
    public IAssetRepository Assets { get; }
    public IDvrKeyRepository DvrKeys { get; }
    public IElKeyRepository ElKeys { get; }
    public IStateCaptureRepository StateCaptures { get; }
    public IDeviceRegistrationRepository DeviceRegistrations { get; }

    /// <summary>
    /// Writes every change the context tracks in one SaveChangesAsync call and returns the number
    /// of state entries written.
    /// </summary>
    public async Task<int> CommitAsync()
    {
        return await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Discards pending changes by detaching every tracked entity, so nothing reaches the database.
    /// Entities loaded earlier are no longer tracked and must be queried again before later changes
    /// to them are saved.
    /// </summary>
    public void Rollback()
    {
        _context.ChangeTracker.Clear();
    }
}
