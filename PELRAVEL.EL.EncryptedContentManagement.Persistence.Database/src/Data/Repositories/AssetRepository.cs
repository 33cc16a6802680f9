/*
 * Gives assets the generic repository behaviour of BaseRepository on the shared EcmContext and
 * exposes it through the application's IAssetRepository interface.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories
{
    internal class AssetRepository : BaseRepository<Asset>,
        PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data.IAssetRepository
    {
        public AssetRepository(EcmContext context) : base(context)
        {
        }
    }
}
