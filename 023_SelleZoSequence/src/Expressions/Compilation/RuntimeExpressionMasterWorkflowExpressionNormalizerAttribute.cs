namespace SelleZo.Sequence.Expressions.Compilation
{
    using System.Linq.Expressions;

    /// <summary>
    /// Represents the attribute to declare a RuntimeExpression must have a Workflow data bound.
    /// </summary>
    internal class RuntimeExpressionMasterWorkflowExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            // Records the expression itself as carrying a Workflow key with no value yet, so later
            // lookups under it hit this entry and stop at a null result rather than searching
            // inner expressions.
            context.Scope.Add(expression, typeof(Workflow), null);
            return expression;
        }
    }
}
