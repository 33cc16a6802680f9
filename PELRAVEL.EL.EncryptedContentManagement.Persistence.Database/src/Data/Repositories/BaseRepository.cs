/*
 * Generic repository that reads and stages changes on one EF Core DbSet per entity type, all
 * through a shared EcmContext. Queries pass an ISpecification through ApplySpecification, then run
 * a single LINQ terminal operator. Create, update and delete only change entity states in the
 * context's change tracker.
 */
using Microsoft.EntityFrameworkCore;

using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories.Configurations;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories
{
    internal class BaseRepository<TEntity> : IRepository<TEntity> where TEntity : Entity
    {
        protected readonly DbSet<TEntity> _dbSet;
        protected readonly EcmContext _context;

        /// <summary>
        /// Throws ArgumentNullException on a null context. The DbSet is taken once here, so every
        /// call on this instance uses the same context and its change tracker.
        /// </summary>
        public BaseRepository(EcmContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _dbSet = _context.Set<TEntity>();
        }

        /// <summary>
        /// FindAsync returns an entity the context already tracks without querying. Otherwise it
        /// queries by key and returns null when no row matches.
        /// </summary>
        public virtual async Task<TEntity?> GetByIdAsync(Guid id)
        {
            return await _dbSet.FindAsync(id);
        }

        public virtual async Task<TEntity> GetByIdAsync(Guid id, bool asNoTracking)
        {
            // Untracked reads go to the database; tracked ones are found as GetByIdAsync(id) finds them.
            return asNoTracking
                ? await _dbSet.AsNoTracking().FirstOrDefaultAsync(e => e.Id == id)
                : await GetByIdAsync(id);
        }

        /// <summary>
        /// Materialises every match into a list; when nothing matches, the result is an empty list,
        /// not null.
        /// </summary>
        public virtual async Task<IEnumerable<TEntity>> GetAllAsync(ISpecification<TEntity> specification)
        {
            return await _dbSet.ApplySpecification(specification).ToListAsync();
        }

        /// <summary>
        /// Update marks the entity and its reachable graph as modified, so all of its columns are
        /// written on save, not only the changed ones.
        /// </summary>
        public virtual Task<TEntity> UpdateAsync(TEntity entity)
        {
            // Will not hit the database until `Save` is called
            entity = _dbSet.Update(entity).Entity;
            return Task.FromResult(entity);
        }

        public virtual async Task<TEntity> CreateAsync(TEntity entity)
        {
            // Will not hit the database until `Save` is called
            entity = (await _dbSet.AddAsync(entity)).Entity;
            return entity;
        }

        public virtual Task DeleteAsync(TEntity entity)
        {
            // Will not hit the database until `Save` is called
            _dbSet.Remove(entity);
            return Task.CompletedTask;
        }

        public virtual async Task<bool> AnyAsync(ISpecification<TEntity> specification)
        {
            return await _dbSet.ApplySpecification(specification).AnyAsync();
        }

        public async Task<TEntity?> FirstOrDefaultAsync(ISpecification<TEntity> specification)
        {
            return await _dbSet.ApplySpecification(specification).FirstOrDefaultAsync();
        }

        /// <summary>
        /// FirstAsync throws InvalidOperationException when nothing matches, whereas
        /// FirstOrDefaultAsync above returns null.
        /// </summary>
        public async Task<TEntity?> FirstAsync(ISpecification<TEntity> specification)
        {
            return await _dbSet.ApplySpecification(specification).FirstAsync();
        }
        
        /// <summary>
        /// Returns null on no match, but throws when more than one entity matches.
        /// </summary>
        public async Task<TEntity?> SingleOrDefaultAsync(ISpecification<TEntity> specification)
        {
            return await _dbSet.ApplySpecification(specification).SingleOrDefaultAsync();
        }

        /// <summary>
        /// Throws on zero matches and also on more than one.
        /// </summary>
        public async Task<TEntity> SingleAsync(ISpecification<TEntity> specification)
        {
            return await _dbSet.ApplySpecification(specification).SingleAsync();
        }
    }
}
