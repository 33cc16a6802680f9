/*
 * Turns a specification into an EF Core query by layering its filters, eager loads and sort keys
 * onto a base queryable. The result is returned unexecuted, so the caller still decides how to run
 * it.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using Microsoft.EntityFrameworkCore;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data
{
    internal static class SpecificationEvaluator
    {
        public static IQueryable<TEntity> ApplySpecification<TEntity>(IQueryable<TEntity> queryable,
            ISpecification<TEntity> spec) where TEntity : class
        {
            // Each criterion adds another Where, so all of them must hold (logical AND). With no
            // criteria the queryable is left unchanged.
            queryable = spec.Criterias
                .Aggregate(
                    queryable,
                    (accumulator, criteria) => accumulator.Where(criteria));
            
            // Typed includes and string-path includes are both turned into eager loads of related
            // entities.
            queryable = spec.Includes.Aggregate(queryable, (accumulator, include) => accumulator.Include(include));
            
            queryable = spec.IncludeStrings.Aggregate(queryable, (accumulator, includeString) => accumulator.Include(includeString));

            // Orderings apply in the order they were added: the first sorts the filtered queryable,
            // each later one breaks its ties (ThenBy). An unknown direction throws.
            queryable = spec.OrderCriterias.Aggregate(queryable.AsQueryable(),
                (accumulator, orderCriteria) =>
                    orderCriteria.Type switch
                    {
                        Application.Models.Specifications.OrderByType.Asc => accumulator == queryable ? queryable.OrderBy(orderCriteria.KeySelector) : ((IOrderedQueryable<TEntity>)accumulator).ThenBy(orderCriteria.KeySelector),
                        Application.Models.Specifications.OrderByType.Desc => accumulator == queryable ? queryable.OrderByDescending(orderCriteria.KeySelector) : ((IOrderedQueryable<TEntity>)accumulator).ThenByDescending(orderCriteria.KeySelector),
                        _ => throw new NotImplementedException()
                    }
                );
            
            // With split query, EF Core loads each included collection with its own SQL statement
            // instead of one wide join, which avoids duplicated rows when several collections are
            // included.
            queryable = queryable.AsSplitQuery();
            
            return queryable;
        }
    }
}
