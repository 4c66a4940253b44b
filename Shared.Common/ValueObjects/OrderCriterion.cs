/*
 * Pairs a key-selector expression over TEntity with a sort direction that defaults to ascending.
 * The key is typed as object, and as an expression tree it can be inspected, not only compiled and
 * run.
 */
using System.Linq.Expressions;

namespace Shared.Common.ValueObjects
{
    public class OrderCriterion<TEntity>
    {
        public Expression<Func<TEntity, object>> KeySelector { get; }
        public SortDirection Direction { get; }

        public OrderCriterion(Expression<Func<TEntity, object>> keySelector, SortDirection direction = SortDirection.Ascending)
        {
            KeySelector = keySelector;
            Direction = direction;
        }
    }
}
