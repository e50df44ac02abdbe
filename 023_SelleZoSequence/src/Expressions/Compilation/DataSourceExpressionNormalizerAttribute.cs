/*
 * Casts an expression to the data source type of the runtime expression being parsed. When that
 * data source implements IDataSourceExpressionNormalizerHelper and exposes a method definition,
 * the method and its argument array are also recorded in the scope.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.Linq.Expressions;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Dynamic;

    /// <summary>
    /// Represents a expression that must have a specific DataSourceDefinition.
    /// </summary>
    internal sealed class DataSourceExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            RuntimeExpression runtimeExpression = context.RuntimeExpr;

            // Without a runtime expression, or without a data source type, the expression is
            // returned unchanged.
            if ((runtimeExpression != null) && (runtimeExpression.DataSourceType != null))
            {
                Dynamic.Data.IDataSourceExpressionNormalizerHelper helper = runtimeExpression.DataSource as Dynamic.Data.IDataSourceExpressionNormalizerHelper;
                if (helper != null)
                {
                    MethodDefinition method = helper.Method;
                    if (method != null)
                    {
                        context.Scope.Add(expression, typeof(MethodDefinition), method);
                        // The argument array holds the runtime expression itself, stored under the
                        // CompiledMethodArguments key.
                        context.Scope.Add(expression, "CompiledMethodArguments", new object[] { runtimeExpression });
                    }
                }

                // The cast is applied even when no helper or method was found.
                return Expression.Convert(expression, runtimeExpression.DataSourceType);
            }

            return expression;
        }
    }
}
