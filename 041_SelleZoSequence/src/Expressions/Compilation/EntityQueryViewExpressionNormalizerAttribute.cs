/*
 * Recognizes `Query("name")` calls that return IEntityQueryView and resolves the name in the
 * default model of the EntityDataModel found in the parse scope. For a query with an element type,
 * it registers the element CLR type and the matching EntityQueryView<T> as well-known types. It
 * records the query and its underlying data source in the scope for later normalizers, and retypes
 * the call as EntityQueryView<T>.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation {
    internal sealed class EntityQueryViewExpressionNormalizerAttribute : ExpressionNormalizerAttribute {
        public override Expression Normalize(Expression expression, ExpressionParseContext context) {
            EntityQuery query;
            if (TryExtractEntityQuery(expression, context, out query)) {
                // A query without an element type is left unconverted and nothing is added to the
                // scope.
                if (query.ElementType != null) {
                    context.WellKnownTypes.Add(query.ElementType.ClrType);
                    // Both scope entries are keyed by the unconverted call; the property and
                    // parameter normalizers find the EntityQuery through Scope.Find.
                    context.Scope.Add(expression, typeof(EntityQuery), query);
                    context.Scope.Add(expression, typeof(DataSourceDefinition), query.DataSource.UnderlinedDataSource);
                    // Example: a query whose element CLR type is Order turns the call into
                    // `Convert(call, EntityQueryView<Order>)`.
                    expression = Expression.Convert(expression, typeof(EntityQueryView<>).MakeGenericType(query.ElementType.ClrType));
                    context.WellKnownTypes.Add(expression.Type);
                }
            }

            return expression;
        }

        private bool TryExtractEntityQuery(Expression expression, ExpressionParseContext context, out EntityQuery q) {
            q = null;
            MethodCallExpression m = expression as MethodCallExpression;
            if (m != null &&
                m.Method.ReturnType == typeof(IEntityQueryView) &&
                m.Method.Name == "Query" &&
                m.Arguments.Count >= 1 &&
                m.Arguments[0].NodeType == ExpressionType.Constant &&
                m.Arguments[0].Type == typeof(string)) {
                // Without an EntityDataModel in scope the call is not treated as a query, while an
                // unknown container or query name throws.
                EntityDataModel dataModel = context.Scope.Find(expression, typeof(EntityDataModel)) as EntityDataModel;
                if (dataModel != null) {
                    string queryName = (string)((ConstantExpression)m.Arguments[0]).Value;

                    EntityModel model = dataModel.GetDefaultEntityModel();

                    // Resolve EntityName to EntityQuery
                    EntityName name = new EntityName(queryName);
                    EntityContainer container = model.GetContainer(name.Namespace);
                    if (container == null) {
                        throw ThrowUtilEx.EntityContainerDoesNotExist(name.Namespace);
                    }

                    EntityQuery query = container.GetQuery(name.LocalName);
                    if (query == null) {
                        throw ThrowUtilEx.EntityQueryDoesNotExist(queryName);
                    }

                    q = query;
                    return true;
                }
            }
            return false;
        }
    }
}
