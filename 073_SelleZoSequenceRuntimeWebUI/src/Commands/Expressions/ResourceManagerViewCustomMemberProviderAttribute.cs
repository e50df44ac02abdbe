/*
 * Turns a member access on a ResourceManagerView inside a parsed expression into a call to that
 * type's non-public GetString instance method, passing the member name as a constant string. The
 * reflection lookup runs once, when the type is first used.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Commands.Expressions
{
    using SelleZo.Sequence.Expressions.Compilation;
    using System.Linq.Expressions;
    using System.Reflection;

    internal sealed class ResourceManagerViewCustomMemberProviderAttribute : CustomMemberProviderAttribute
    {
        public override Expression GetMember(string memberName, Expression instance, ExpressionParseContext context)
        {
            return Expression.Call(instance, getCommandMethodInfo, Expression.Constant(memberName));
        }

        private static MethodInfo getCommandMethodInfo = typeof(ResourceManagerView).GetMethod("GetString", BindingFlags.NonPublic | BindingFlags.Instance);
    }
}
