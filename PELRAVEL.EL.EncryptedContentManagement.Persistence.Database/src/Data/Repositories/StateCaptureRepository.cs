/*
 * Repository for StateCapture entities that only forwards its EcmContext to BaseRepository and is
 * exposed as IStateCaptureRepository.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories
{
    internal class StateCaptureRepository : BaseRepository<StateCapture>, IStateCaptureRepository
    {
        public StateCaptureRepository(EcmContext context) : base(context)
        {
        }
    }
}
