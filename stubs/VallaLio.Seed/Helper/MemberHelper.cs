// Stand-in for the maker's VallaLio.Seed framework: member names from lambda expressions.
using System;
using System.Linq.Expressions;

namespace VallaLio.Seed.Helper
{
    public static class MemberHelper
    {
        public static string Name<T>(Expression<Func<T, object>> member)
        {
            return MemberOf(member.Body).Member.Name;
        }

        internal static MemberExpression MemberOf(Expression body)
        {
            if (body is UnaryExpression unary) body = unary.Operand;
            return (MemberExpression)body;
        }
    }
}
