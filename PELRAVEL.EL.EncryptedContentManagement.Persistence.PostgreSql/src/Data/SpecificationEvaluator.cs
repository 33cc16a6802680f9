/*
 * Turns an ISpecification into an EF Core query by adding filters, then eager loads, then
 * orderings, and finally switching to split queries. Each stage folds the specification's list
 * over the queryable. An empty list leaves the queryable as it was.
 */
using Microsoft.EntityFrameworkCore;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data;

internal static class SpecificationEvaluator
{
    public static IQueryable<TEntity> ApplySpecification<TEntity>(IQueryable<TEntity> queryable, ISpecification<TEntity> spec)
        where TEntity : class
    {
        // Each criterion adds another Where, so an entity must satisfy all of them. With no
        // criteria, every row stays in the query.
        queryable = spec.Criterias.Aggregate(
            queryable,
            (accumulator, criteria) => accumulator.Where(criteria)
        );

        // Lambda includes load the related navigation properties with the entities.
        queryable = spec.Includes.Aggregate(
            queryable,
            (accumulator, include) => accumulator.Include(include)
        );

        // String includes name navigation paths by text, dot-separated for nested relations.
        queryable = spec.IncludeStrings.Aggregate(
            queryable,
            (accumulator, includeString) => accumulator.Include(includeString)
        );

        // Orderings apply in the order they were added: the first sorts the filtered queryable, each
        // later one breaks its ties (ThenBy).
        queryable = spec.OrderCriterias
            .Aggregate(
                queryable,
                (accumulator, orderCriteria) => orderCriteria.Type switch
                {
                    OrderByType.Asc => accumulator == queryable ? queryable.OrderBy(orderCriteria.KeySelector) : ((IOrderedQueryable<TEntity>)accumulator).ThenBy(orderCriteria.KeySelector),
                    OrderByType.Desc => accumulator == queryable ? queryable.OrderByDescending(orderCriteria.KeySelector) : ((IOrderedQueryable<TEntity>)accumulator).ThenByDescending(orderCriteria.KeySelector),
                    _ => throw new NotImplementedException()
                }
            );

        // With split queries, each included collection loads in its own SQL query instead of one
        // large join that repeats the parent's columns on every row.
        queryable = queryable.AsSplitQuery();

        return queryable;
    }
}
