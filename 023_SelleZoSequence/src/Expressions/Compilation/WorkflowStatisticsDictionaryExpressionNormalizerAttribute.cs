/*
 * When a Workflow is in scope for the expression, casts the expression to
 * WorkflowStatisticsDictionary. It then records under typeof(DataSourceDefinition) the definition
 * a WorkflowStatisticPersistenceManager builds for that workflow, keyed on the converted node.
 * Otherwise the expression is returned as is.
 */
using System;
using System.Linq.Expressions;

using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Expressions.Compilation
{
    internal sealed class WorkflowStatisticsDictionaryExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            Workflow workflow = context.Scope.Find(expression, typeof(Workflow)) as Workflow;

            if (workflow != null)
            {
                expression = Expression.Convert(expression, typeof(WorkflowStatisticsDictionary));
                context.Scope.Add(expression, typeof(DataSourceDefinition), new WorkflowStatisticPersistenceManager(workflow).GetDataSourceDefinition());
            }

            return expression;
        }
    }
}
