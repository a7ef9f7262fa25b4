using System.Linq.Expressions;
using System.Reflection;

namespace Velsara.Common.Util
{
    /// <summary> Helper for reflection. </summary>
    public static class ReflectionHelper
    {
        /// <summary> Gets the property from the lambda expression. </summary>
        /// <typeparam name="T"> Type of the entity. </typeparam>
        /// <typeparam name="TValue"> The type of the value. </typeparam>
        /// <param name="selector"> The selector. </param>
        /// <returns> The <see cref="MemberInfo" /> instance. </returns>
        public static PropertyInfo GetProperty<T, TValue>(Expression<System.Func<T, TValue>> selector)
        {
            Expression body = selector.Body;
            // A Convert node appears when the property type differs from TValue, for example an
            // int property selected as object. It is unwrapped to reach the member access.
            if (body is UnaryExpression unaryExpression
                && unaryExpression.NodeType == ExpressionType.Convert)
            {
                body = unaryExpression.Operand;
            }

            // Method calls, constants and other expressions throw here.
            if (body.NodeType != ExpressionType.MemberAccess)
            {
                throw new System.InvalidOperationException("Lambda expression must contain only property getter!");
            }

            // A field access passes the node check but fails this cast. For x => x.A.B the result
            // is the PropertyInfo of B.
            return (PropertyInfo)((MemberExpression)body).Member;
        }
    }
}
