/*
 * Inspects LINQ expression nodes that reach entity data and fills an SqExpressionInfo with what
 * they resolve to. A `Query("name")` call is resolved against the default entity model of the
 * info's EntityDataModel, which records the EntityQuery and its DB table source. A later
 * `Field("name")` or indexer call on an IDataRow uses that recorded query to find the entity
 * property. It then records the column name, DbType, size and CLR return type for that property,
 * so calls must be visited in that order.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation {
    internal sealed class EntityExpressionHelper : IEntityExpressionHelper {
        /// <summary>
        /// Only method calls and member accesses can qualify; any other node type yields false.
        /// </summary>
        public bool IsEntityExpression(Expression expression) {
            if (expression is MethodCallExpression) {
                return this.IsEntityExpression((MethodCallExpression)expression);
            }
            return (expression is MemberExpression && this.IsEntityExpression((MemberExpression)expression));
        }

        /// <summary>
        /// Node types other than method calls and member accesses are passed over without changing
        /// info.
        /// </summary>
        public void Visit(SqExpressionInfo info, Expression expression) {
            if (expression is MethodCallExpression) {
                this.VisitMethodCall(info, (MethodCallExpression)expression);
            } else if (expression is MemberExpression) {
                this.VisitMemberAccess(info, (MemberExpression)expression);
            }
        }

        /// <summary>
        /// Matches either a `Query` call returning IEntityQueryView with a constant string first
        /// argument, or any method declared on a type assignable to IDataRow, whatever its name or
        /// arguments.
        /// </summary>
        private bool IsEntityExpression(MethodCallExpression m) {
            // Query(Name)
            if (m.Method.ReturnType == typeof(IEntityQueryView) &&
                m.Method.Name == "Query" &&
                m.Arguments.Count >= 1 &&
                m.Arguments[0].NodeType == ExpressionType.Constant &&
                m.Arguments[0].Type == typeof(string)) {
                return true;
            }
            // DataRow.Field(Name)
            if (typeof(IDataRow).IsAssignableFrom(m.Method.DeclaringType)) {
                return true;
            }
            return false;
        }

        private bool IsEntityExpression(MemberExpression m) {
            return false;
        }

        private void VisitMemberAccess(SqExpressionInfo info, MemberExpression m) {

        }

        /// <summary>
        /// Mutates info in place; a Query call must be visited before the row field calls, because
        /// the IDataRow branch reads info.EntityQuery set here.
        /// </summary>
        private void VisitMethodCall(SqExpressionInfo info, MethodCallExpression m) {
            // Query(Name)
            if (m.Method.ReturnType == typeof(IEntityQueryView) &&
                m.Method.Name == "Query" &&
                m.Arguments.Count >= 1 &&
                m.Arguments[0].NodeType == ExpressionType.Constant &&
                m.Arguments[0].Type == typeof(string)) {
                EntityDataModel dataModel = info.DataModel as EntityDataModel;
                // When info.DataModel is not an EntityDataModel, the Query call leaves info
                // unchanged.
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

                    // The `as` cast leaves info.DataSource null unless the underlying source is a
                    // DbTableDataSourceDefinition; the column lookup reads it only for table-kind
                    // queries.
                    info.DataSource = query.DataSource.UnderlinedDataSource as DbTableDataSourceDefinition;
                    info.EntityQuery = query;
                }
            }
            // DataRow.Field(Name)
            else if (typeof(IDataRow).IsAssignableFrom(m.Method.DeclaringType) &&
                info.EntityQuery != null) {
                EntityQuery query = (EntityQuery)info.EntityQuery;
                // Only `Field` and the string indexer with exactly one constant string argument
                // are resolved; an unknown property name throws rather than being skipped.
                if (m.Method.Name == "Field" || m.Method.Name == "get_Item") {
                    if (m.Arguments.Count == 1 &&
                    m.Arguments[0].NodeType == ExpressionType.Constant &&
                    m.Arguments[0].Type == typeof(string)) {
                        string dataFieldName = (string)((ConstantExpression)m.Arguments[0]).Value;
                        EntityProperty property = query.ElementType.GetMember(dataFieldName);
                        if (property == null) {
                            throw ThrowUtilEx.EntityPropertyDoesNotExist(query.Name.LocalName, dataFieldName);
                        }
                        this.SetDataFieldInfo(info, query, property);
                    }
                }
            }
        }

        /// <summary>
        /// Table-kind queries take name, DbType and size from the schema column matched on the
        /// property's DataSourceName. Other kinds use the property name and a DbType mapped from
        /// its CLR type, leaving DataFieldSize as it was.
        /// </summary>
        private void SetDataFieldInfo(SqExpressionInfo info, EntityQuery query, EntityProperty property) {
            if (query.DataSource.TypeKind == EntityDataSourceTypeKind.Table) {
                DbTableColumn column = this.GetColumnWithCheck(info, property.DataSourceName);
                info.DataFieldName = column.ColumnName;
                info.DataFieldType = column.DbType;
                info.DataFieldSize = column.Size;
            } else {
                info.DataFieldName = property.Name;
                info.DataFieldType = DbTypeConvertor.ToDbType(property.ClrType);
            }
            info.ReturnType = property.ClrType;
        }

        private DbTableColumn GetColumnWithCheck(SqExpressionInfo info, string dataFieldName) {
            // The name comparison ignores case and the first matching column wins; no match
            // throws.
            DbTableColumn column = info.DataSource.TableSchema.Columns.FirstOrDefault((c) => {
                return string.Compare(c.ColumnName, dataFieldName, true) == 0;
            });

            if (column == null) {
                throw ThrowUtil.TableColumnDoesNotExist(dataFieldName);
            }

            return column;
        }
    }
}
