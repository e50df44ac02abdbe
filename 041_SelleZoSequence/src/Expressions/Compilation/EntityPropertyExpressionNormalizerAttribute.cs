/*
 * Rewrites `Field`, indexer and `Select` calls that take one constant string so they are typed to
 * the entity property they name. When an EntityQuery is recorded in the parse scope for the call,
 * it swaps associations for their display member. It also records the matching DB table column in
 * the scope and casts untyped results to the property's CLR type. With no query in scope but a
 * constant IDataRow target, the call is evaluated at once and replaced by a typed constant.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation {
    internal sealed class EntityPropertyExpressionNormalizerAttribute : ExpressionNormalizerAttribute {
        public override Expression Normalize(Expression expression, ExpressionParseContext context) {
            MethodCallExpression m = expression as MethodCallExpression;
            if (m != null) {
                // `Select` is handled the same way as `Field` when it has a single constant string
                // argument.
                if (m.Method.Name == "Field" || m.Method.Name == "get_Item" || m.Method.Name == "Select") {
                    if (m.Arguments.Count == 1 &&
                        m.Arguments[0].NodeType == ExpressionType.Constant &&
                        m.Arguments[0].Type == typeof(string)) {
                        string dataFieldName = (string)((ConstantExpression)m.Arguments[0]).Value;
                        // The query comes from the scope entry
                        // EntityQueryViewExpressionNormalizerAttribute adds for `Query(...)`
                        // calls.
                        EntityQuery query = context.Scope.Find(expression, typeof(EntityQuery)) as EntityQuery;
                        if (query != null) {
                            EntityProperty property = query.ElementType.GetMember(dataFieldName);
                            if (property == null) {
                                throw ThrowUtilEx.EntityPropertyDoesNotExist(query.Name.LocalName, dataFieldName);
                            }

                            // Example: `Field("Customer")` on an association whose display member
                            // is `Name` is rebuilt as `Field("Name")`, and the later steps use the
                            // Name property. Associations without a display member keep the
                            // original call.
                            if (property.IsAssociation) {
                                var displayProperty = property.Association.DisplayMember;
                                if (displayProperty != null) {
                                    property = displayProperty;
                                    expression = Expression.Call(m.Object, m.Method, Expression.Constant(displayProperty.Name));
                                }
                            }

                            var ds = query.DataSource.UnderlinedDataSource as DbTableDataSourceDefinition;
                            if (ds != null) {
                                // The column is stored in the scope under the possibly rebuilt
                                // expression, so later lookups must use that node.
                                context.Scope.Add(expression, typeof(DbTableColumn),
                                    GetColumnWithCheck(ds, property.DataSourceName));
                            }

                            // Only untyped results are cast: an object call becomes a Convert to
                            // the CLR type, and IEnumerable<object> gets Enumerable.Cast<T>; any
                            // other mismatched type is left unchanged.
                            if (expression.Type != property.ClrType && (expression.Type == typeof(object) ||
                                expression.Type == typeof(IEnumerable<object>))) {
                                if (expression.Type == typeof(object)) {
                                    expression = Expression.Convert(expression, property.ClrType);
                                } else if (expression.Type == typeof(IEnumerable<object>)) {
                                    expression = Expression.Call(typeof(Enumerable), "Cast",
                                        new Type[] { property.ClrType }, expression);
                                }
                            }
                        } else {
                            // Fallback for a row known at parse time: the field is looked up
                            // through the row's ICustomTypeDescriptor properties, and a missing or
                            // non-entity descriptor throws.
                            var arg = m.Object as ConstantExpression;
                            if (arg != null) {
                                IDataRow dataRow = arg.Value as IDataRow;
                                if (dataRow != null) {
                                    EntityPropertyDescriptor pd = ((ICustomTypeDescriptor)dataRow).GetProperties()[dataFieldName] as EntityPropertyDescriptor;
                                    if (pd == null) {
                                        throw ThrowUtilEx.EntityPropertyDoesNotExist(dataRow.GetComponentName(), dataFieldName);
                                    }
                                    EntityProperty p = pd.EntityProperty;
                                    if (p.IsAssociation) {
                                        var displayProperty = p.Association.DisplayMember;
                                        if (displayProperty != null) {
                                            p = displayProperty;
                                        }
                                    }

                                    // When the display member replaces the association, its value
                                    // is read from the same row by name.
                                    return Expression.Constant(dataRow.Field(p.Name), p.ClrType);
                                }
                            }
                        }
                    }
                }
            }

            return expression;
        }

        private static DbTableColumn GetColumnWithCheck(DbTableDataSourceDefinition ds, string dataFieldName) {
            DbTableColumn column = ds.TableSchema.Columns.FirstOrDefault((c) => {
                return string.Compare(c.ColumnName, dataFieldName, true) == 0;
            });
            if (column == null) {
                throw ThrowUtil.TableColumnDoesNotExist(dataFieldName);
            }

            return column;
        }
    }
}
