/*
 * Stores two values in the parse scope against the expression: the data source of the activity the
 * scope ties to it, and the form of that activity. Each value is stored only when the activity is
 * data-bound or implements IFormActivity respectively, and null is stored otherwise.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System.Linq.Expressions;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Utility;

    internal sealed class FormActivityViewExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            Activity act = context.Scope.Find(expression, typeof(Activity)) as Activity;
            
            DataBoundActivity instance = act as DataBoundActivity;
            // A stored null still counts as found, so a later Find through this expression returns
            // null instead of searching deeper.
            context.Scope.Add(expression, typeof(DataSourceDefinition), instance != null ? instance.DataSource : null);

            IFormActivity actFrm = act as IFormActivity;
            context.Scope.Add(expression, typeof(Form), actFrm != null ? actFrm.Form : null);

            return expression;
        }
    }
}
