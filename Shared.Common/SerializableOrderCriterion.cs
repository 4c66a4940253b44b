/*
 * Converts a sort rule between a lambda key selector and a plain property name with a direction.
 * Sorting can then be stored or sent as text and rebuilt later as an expression for the same
 * entity type.
 */
using System.Linq.Expressions;
using Shared.Common.ValueObjects;

namespace Shared.Common
{
    public class SerializableOrderCriterion
    {
        public string PropertyName { get; set; }
        public SortDirection Direction { get; set; }

        public SerializableOrderCriterion(string propertyName, SortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public static SerializableOrderCriterion FromOrderCriterion<TEntity>(
            OrderCriterion<TEntity> orderCriterion)
        {
            var keySelector = orderCriterion.KeySelector;
            var direction = orderCriterion.Direction;

            // A value-type key in a Func<TEntity, object> lambda is wrapped in a Convert node, so
            // x => x.Price has body Convert(x.Price) and the member sits in the operand.
            if (keySelector.Body is UnaryExpression ue && ue.Operand is MemberExpression me)
            {
                return new SerializableOrderCriterion(me.Member.Name, direction);
            }
            else if (keySelector.Body is MemberExpression mex)
            {
                return new SerializableOrderCriterion(mex.Member.Name, direction);
            }

            // Method calls, constants and other computed keys have no single member name, so they
            // are rejected.
            throw new ArgumentException("Invalid expression form");
        }

        public static OrderCriterion<TEntity> ToOrderCriterion<TEntity>(
            SerializableOrderCriterion serializableCriterion)
        {
            var parameter = Expression.Parameter(typeof(TEntity), "entity");
            // PropertyOrField throws if the stored name is not a property or field of TEntity.
            Expression propertyAccess = Expression.PropertyOrField(parameter, serializableCriterion.PropertyName);

            // Boxing value types rebuilds the same Convert wrapper that FromOrderCriterion
            // unwraps, so a round trip keeps the shape.
            if (propertyAccess.Type.IsValueType)
            {
                propertyAccess = Expression.Convert(propertyAccess, typeof(object));
            }

            var keySelector = Expression.Lambda<Func<TEntity, object>>(propertyAccess, parameter);

            return new OrderCriterion<TEntity>(keySelector, serializableCriterion.Direction);
        }
    }
}
