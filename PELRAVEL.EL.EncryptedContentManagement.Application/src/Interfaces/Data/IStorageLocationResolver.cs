/*
 * Resolves a storage location string for either a recording event or a state capture, through two
 * overloads of one async method.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data
{
    public interface IStorageLocationResolver
    {
        Task<string> GetStorageLocationAsync(RecordingEvent recordingEvent);

        Task<string> GetStorageLocationAsync(StateCapture stateCapture);
    }
}
