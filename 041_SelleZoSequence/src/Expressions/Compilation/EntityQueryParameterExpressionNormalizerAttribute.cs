/*
 * Casts the result of a query-parameter access to the declared CLR type of that parameter while a
 * runtime expression is being parsed. The owning EntityQuery is taken either from the runtime
 * expression's input dictionary or from the parse scope. Parameter names are matched on the
 * query's declared parameters.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation {
    internal sealed class EntityQueryParameterExpressionNormalizerAttribute : ExpressionNormalizerAttribute {
        public override Expression Normalize(Expression expression, ExpressionParseContext context) {
            var rte = context.RuntimeExpr;
            if (rte != null) {
                EntityQuery query = null;
                Type declaringType = null;
                // Find EntityQuery
                Expression obj = ((MethodCallExpression)expression).Object;
                // A unary wrapper such as a conversion is removed so that the member it wraps can
                // be inspected.
                if (obj is UnaryExpression) {
                    obj = ((UnaryExpression)obj).Operand;
                }

                MemberExpression m = obj as MemberExpression;
                if (m != null) {
                    declaringType = m.Member.DeclaringType;
                }
                // A target declared on RuntimeExpression means the parameters come from the
                // runtime input; any other target, including none, falls back to the scope lookup.
                if (declaringType == typeof(RuntimeExpression)) {
                    // EntityQuery.Results().WithParameters(p => p.Field<type1>(name1) + p.Field<type2>(name2))
                    EntityQueryParametersDictionary parameters = rte.Input as EntityQueryParametersDictionary;
                    if (parameters != null) {
                        query = parameters.QueryType;
                    }

                } else {
                    // EntityQuery query = DataContext.GetQuery<...>("QueryName");
                    //    var v = query.Select(e => Math.Abs(e.Field<type>(name)));
                    query = context.Scope.Find(expression, typeof(EntityQuery)) as EntityQuery;
                }
                if (query != null) {
                    Type dataType = this.GetParameterType(query, expression);
                    // Example: a parameter call typed object for a parameter declared as decimal
                    // becomes `Convert(call, decimal)`; a matching type or an unresolved query
                    // leaves the node unchanged.
                    if (dataType != expression.Type) {
                        return Expression.Convert(expression, dataType);
                    }
                }
            }

            return expression;
        }

        private Type GetParameterType(EntityQuery query, Expression exp) {
            Type dataType = exp.Type;
            MethodCallExpression method = exp as MethodCallExpression;
            // Only single constant-string calls declared on EntityQueryParametersDictionary are
            // checked; anything else keeps its own type, so no conversion follows.
            if (method != null && method.Method.DeclaringType == typeof(EntityQueryParametersDictionary) &&
                method.Arguments.Count == 1 &&
                method.Arguments[0].NodeType == ExpressionType.Constant &&
                method.Arguments[0].Type == typeof(string)) {

                string parameterName = (string)((ConstantExpression)method.Arguments[0]).Value;
                dataType = this.GetParameterType(query, parameterName);

            }


            return dataType;
        }

        private Type GetParameterType(EntityQuery method, string parameterName) {
            if (!method.IsParameterizable) {
                throw ThrowUtilEx.EntityQueryIsNotParameterizable(method.Name.LocalName);
            }

            foreach (EntityParameter parameter in method.Parameters) {
                // Names match ignoring case and the first match wins; a missing name or a query
                // that is not parameterizable throws.
                if (String.Equals(parameter.Name, parameterName, StringComparison.OrdinalIgnoreCase)) {
                    return parameter.ClrType;
                }
            }

            throw ThrowUtilEx.EntityQueryParameterDoesNotExist(method.Name.LocalName, parameterName);
        }
    }
}
