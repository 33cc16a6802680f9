/*
 * Repository for ElKey entities with no members beyond BaseRepository's, made available to callers
 * as IElKeyRepository.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories
{
    internal class ElKeyRepository : BaseRepository<ElKey>, IElKeyRepository
    {
        public ElKeyRepository(EcmContext context) : base(context)
        {
        }
    }
}
