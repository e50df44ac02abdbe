namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// Represents the base class for custom members.
    /// </summary>
    public abstract class CustomMemberProviderAttribute : Attribute
    {
        /// <summary>
        /// Gets the <see cref="Expression"/> that represents the member invocation.
        /// </summary>
        /// <param name="memberName">The member name.</param>
        /// <param name="instance">The custom member instance.</param>
        /// <param name="context">The parse context.</param>
        /// <returns>The expression that represents the member invocation.</returns>
        public abstract Expression GetMember(string memberName, Expression instance, ExpressionParseContext context);
    }
}
