/*
 * Generic data access over entities keyed by TId, with query methods driven by specifications. The
 * second interface fixes the key to Guid and adds a lookup that chooses between tracked and
 * untracked loading.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data
{
    /// <summary>
    /// TEntity must derive from Entity&lt;TId&gt;, so every entity type fixes its own id type.
    /// </summary>
    public interface IRepository<TEntity, TId>
        where TEntity : Entity<TId>
    {
        Task<TEntity> CreateAsync(TEntity entity);

        Task<TEntity> GetByIdAsync(TId id);

        /// <summary>
        /// Each query method takes an ISpecification carrying criteria, includes and orderings,
        /// rather than a raw expression.
        /// </summary>
        Task<IEnumerable<TEntity>> GetAllAsync(ISpecification<TEntity> specification);

        Task<TEntity> FirstOrDefaultAsync(ISpecification<TEntity> specification);

        Task<TEntity> FirstAsync(ISpecification<TEntity> specification);

        Task<TEntity> SingleOrDefaultAsync(ISpecification<TEntity> specification);

        Task<TEntity> SingleAsync(ISpecification<TEntity> specification);

        Task<bool> AnyAsync(ISpecification<TEntity> specification);

        Task<TEntity> UpdateAsync(TEntity entity);

        Task DeleteAsync(TEntity entity);
    }

    /// <summary>
    /// Repository over the Guid-keyed entities; asNoTracking: false keeps the loaded entity tracked
    /// so later changes to it are saved.
    /// </summary>
    public interface IRepository<TEntity> : IRepository<TEntity, Guid>
        where TEntity : Entity
    {
        Task<TEntity> GetByIdAsync(Guid id, bool asNoTracking);
    }
}
