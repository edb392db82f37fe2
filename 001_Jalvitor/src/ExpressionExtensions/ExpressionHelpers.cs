/*
 * Expression helpers that read a member name from a lambda and return a type's default value.
 */
using System;
using System.Linq.Expressions;

namespace ExpressionExtensions
{
    internal static class ExpressionHelpers
    {
        // http://msdn.microsoft.com/en-us/library/bb882521.aspx#Y410
        public static string GetPropertyName<T>(Expression<Func<T>> propertyLambda)
        {
            // For example, () => obj.Name yields "Name". A body that is a method call or a
            // constant is not a MemberExpression and is rejected.
            MemberExpression me = propertyLambda.Body as MemberExpression;

            if (me == null)
            {
                throw new ArgumentException("member lambda may only be a field or property");
            }

            return me.Member.Name;
        }

        public static T CreateDefault<T>()
        {
            return default(T);
        }
    }
}
