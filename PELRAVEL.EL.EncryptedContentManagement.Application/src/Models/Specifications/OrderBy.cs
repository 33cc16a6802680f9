/*
 * Pairs a sort key selector with an ascending or descending direction; the direction is Asc when
 * omitted.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;

using System;
using System.Linq.Expressions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public class OrderBy<TEntity>
        where TEntity : class
    {
        public OrderBy(Expression<Func<TEntity, object>> expression, OrderByType type = OrderByType.Asc)
        {
            KeySelector = expression;
            Type = type;
        }

        /// <summary>
        /// The selector returns object, so value-type keys such as dates are boxed inside the
        /// expression.
        /// </summary>
        public Expression<Func<TEntity, object>> KeySelector { get; }
        public OrderByType Type { get; }
    }
}
