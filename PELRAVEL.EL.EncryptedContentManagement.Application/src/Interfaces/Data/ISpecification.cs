/*
 * Describes a query as filter expressions, navigation includes given either as lambdas or as
 * strings, and ordering rules, all exposed as read-only collections.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data
{
    public interface ISpecification<TEntity>
        where TEntity : class
    {
        IReadOnlyCollection<Expression<Func<TEntity, bool>>> Criterias { get; }
        IReadOnlyCollection<Expression<Func<TEntity, object>>> Includes { get; }
        IReadOnlyCollection<string> IncludeStrings { get; }
        IReadOnlyCollection<OrderBy<TEntity>> OrderCriterias { get; }
    }
}
