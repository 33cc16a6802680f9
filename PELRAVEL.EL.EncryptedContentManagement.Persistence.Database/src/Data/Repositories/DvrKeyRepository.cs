/*
 * Repository for DvrKey entities, inheriting all query and change-tracking behaviour from
 * BaseRepository and exposed as IDvrKeyRepository.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories
{
    internal class DvrKeyRepository : BaseRepository<DvrKey>, IDvrKeyRepository
    {
        public DvrKeyRepository(EcmContext context) : base(context)
        {
        }
    }
}
