/*
 * Stores the data source of the DataBoundActivity that the parse scope ties to the expression, so
 * data-field normalizers can later find the table from that expression.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System.Linq.Expressions;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a property, method, field or type that returns an DataBoundActivityView.
    /// </summary>
    internal sealed class DataBoundActivityViewExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            DataBoundActivity instance = context.Scope.Find(expression, typeof(Activity)) as DataBoundActivity;
            
            // Null is stored when there is no data-bound activity. A stored null still counts as
            // found, so a later Find through this expression returns null instead of searching its
            // sub-expressions.
            context.Scope.Add(expression, typeof(DataSourceDefinition), instance != null ? instance.DataSource : null);

            return expression;
        }
    }
}
