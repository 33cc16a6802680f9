/*
 * Asset repository with no members of its own: all data access comes from BaseRepository over the
 * EcmContext, exposed through IAssetRepository.
 */
using Microsoft.EntityFrameworkCore;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.Repositories;

internal class AssetRepository(EcmContext context) : BaseRepository<Asset>(context), IAssetRepository
{
}
