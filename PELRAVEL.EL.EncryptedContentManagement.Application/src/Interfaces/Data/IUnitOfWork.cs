using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data
{
    /// <summary>
    /// Groups the repositories; CommitAsync persists the pending changes and returns an int count.
    /// </summary>
    public interface IUnitOfWork
    {
        IRecordingEventRepository RecordingEvents { get; }
        IAssetRepository Assets { get; }
        IElKeyRepository ElKeys { get; }
        IDvrKeyRepository DvrKeys { get; }
        IStateCaptureRepository StateCaptures { get; }
        IDeviceRegistrationRepository DeviceRegistrations { get; }

        Task<int> CommitAsync();

        /// <summary>
        /// Drops the pending changes, so a failed step is not committed with a later one.
        /// </summary>
        void Rollback();
    }
}
