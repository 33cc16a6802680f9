/*
 * Collects query parts for one entity type: filter expressions, typed and string includes, and
 * sort orders, exposed read-only for a consumer to apply. Each With method appends to its list and
 * returns this, so calls chain and accumulate on the same instance; nothing removes or
 * deduplicates entries. Subclasses add named helpers or static factories on top of these methods.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;

using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public class Specification<TEntity> : ISpecification<TEntity>
        where TEntity : class
    {
        private readonly List<Expression<Func<TEntity, bool>>> _criterias;
        private readonly List<Expression<Func<TEntity, object>>> _includes;
        private readonly List<string> _includeStrings;
        private readonly List<OrderBy<TEntity>> _orderCriterias;

        /// <summary>
        /// All four lists start empty, so a bare specification has no filters, includes or
        /// ordering.
        /// </summary>
        public Specification()
        {
            _criterias = new List<Expression<Func<TEntity, bool>>>();
            _includes = new List<Expression<Func<TEntity, object>>>();
            _includeStrings = new List<string>();
            _orderCriterias = new List<OrderBy<TEntity>>();
        }

        /// <summary>
        /// These return the same lists, not copies, so later With calls show up in views already
        /// handed out.
        /// </summary>
        public IReadOnlyCollection<Expression<Func<TEntity, bool>>> Criterias => _criterias;
        public IReadOnlyCollection<Expression<Func<TEntity, object>>> Includes => _includes;
        public IReadOnlyCollection<string> IncludeStrings => _includeStrings;
        public IReadOnlyCollection<OrderBy<TEntity>> OrderCriterias => _orderCriterias;

        public Specification<TEntity> WithCriteria(Expression<Func<TEntity, bool>> criteria)
        {
            _criterias.Add(criteria);
            return this;
        }

        public Specification<TEntity> WithInclude(Expression<Func<TEntity, object>> include)
        {
            _includes.Add(include);
            return this;
        }

        /// <summary>
        /// String includes are kept apart from typed includes and are not checked here, so a
        /// misspelled path passes through unchanged.
        /// </summary>
        public Specification<TEntity> WithInclude(string includeString)
        {
            _includeStrings.Add(includeString);
            return this;
        }

        /// <summary>
        /// Order entries are kept in the order of calls; each call wraps the selector and direction
        /// in a new OrderBy.
        /// </summary>
        public Specification<TEntity> WithOrderBy(Expression<Func<TEntity, object>> orderCriteria,
            OrderByType orderByType)
        {
            var orderBy = new OrderBy<TEntity>(orderCriteria, orderByType);
            _orderCriterias.Add(orderBy);
            return this;
        }
    }
}
