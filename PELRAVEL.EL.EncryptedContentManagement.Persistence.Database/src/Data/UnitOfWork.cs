/*
 * Groups the repositories around one EcmContext so that work done through any of them is saved or
 * discarded together. The repositories are injected alongside the context. Because all of them are
 * registered as scoped, they share that context instance within a scope, and CommitAsync persists
 * whatever they have tracked.
 */
using Microsoft.EntityFrameworkCore;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data
{
    internal class UnitOfWork : IUnitOfWork
{
        private readonly EcmContext _context;

        public UnitOfWork(EcmContext context, IRecordingEventRepository recordingEventRepository,
            IAssetRepository assetRepository, IDvrKeyRepository dvrKeyRepository, IElKeyRepository elKeyRepository,
            IStateCaptureRepository stateCaptureRepository, IDeviceRegistrationRepository deviceRegistrationRepository)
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
        /// Returns the number of state entries EF Core wrote; nothing reaches the database until
        /// this is called.
        /// </summary>
        public async Task<int> CommitAsync()
        {
            return await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Detaches every tracked entity and drops unsaved changes. Changes that were already
        /// committed stay in the database.
        /// </summary>
        public void Rollback()
        {
            _context.ChangeTracker.Clear();
        }
    }
}
