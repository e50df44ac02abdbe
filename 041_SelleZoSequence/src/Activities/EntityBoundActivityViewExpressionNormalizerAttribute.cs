namespace SelleZo.Sequence.Activities
{
    using System.Linq.Expressions;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Expressions.Compilation;

    /// <summary>
    /// Puts the data model of the entity-bound activity in scope of the Data member, so that its
    /// queries (Data.Query("name")) parse against the model's entity types.
    /// </summary>
    internal sealed class EntityBoundActivityViewExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            IEntityBoundActivity instance = context.Scope.Find(expression, typeof(Activity)) as IEntityBoundActivity;

            // A null model is recorded for other activities, so lookups stop here and do not reach
            // an outer model.
            context.Scope.Add(expression, typeof(EntityDataModel), instance != null ? instance.DataModel : null);

            return expression;
        }
    }
}
