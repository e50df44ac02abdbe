/*
 * Resolves a database-table column for a call that names the column with a constant string, and
 * retypes the call's untyped result to that column's CLR type. The DbTableDataSourceDefinition is
 * read from the parse scope under the DataSourceDefinition key, which is where the data-bound view
 * normalizer stores it. The matched DbTableColumn is then stored against the returned expression,
 * where later normalizers can find it.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Utility;

    internal sealed class DataFieldExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        /// <summary>
        /// When true, the column is still resolved and recorded, but the expression keeps its
        /// object or IEnumerable&lt;object&gt; type.
        /// </summary>
        private bool conversionDisabled;

        internal DataFieldExpressionNormalizerAttribute()
        {
        }

        internal DataFieldExpressionNormalizerAttribute(bool conversionDisabled)
        {
            this.conversionDisabled = conversionDisabled;
        }

        internal bool ConversionDisabled
        {
            get { return this.conversionDisabled; }
            set { this.conversionDisabled = value; }
        }

        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            MethodCallExpression m = expression as MethodCallExpression;

            if (m != null)
            {
                // Only untyped results are handled; a call of any other type is returned
                // unchanged.
                if ((expression.Type == typeof(object)) || (expression.Type == typeof(System.Collections.Generic.IEnumerable<object>)))
                {
                    DbTableDataSourceDefinition ds = context.Scope.Find(expression, typeof(DataSourceDefinition)) as DbTableDataSourceDefinition;

                    // Without a table data source, or without a constant string first argument,
                    // nothing is resolved and nothing is recorded.
                    if ((ds != null && m.Arguments.Count > 0) && (m.Arguments[0].NodeType == ExpressionType.Constant) && (m.Arguments[0].Type == typeof(string)))
                    {
                        string dataFieldName = (string)((ConstantExpression)m.Arguments[0]).Value;
                        DbTableColumn column = GetColumnWithCheck(ds, dataFieldName);

                        if (!this.ConversionDisabled)
                        {
                            Type dataFieldType = GetDataFieldType(column);

                            // A single value is cast directly to the column type. A sequence
                            // becomes Enumerable.Cast<T>(call), so each item is cast as it is
                            // enumerated.
                            if (expression.Type == typeof(object))
                            {
                                expression = Expression.Convert(expression, dataFieldType);
                            }
                            else
                            {
                                expression = Expression.Call(typeof(System.Linq.Enumerable), "Cast", new Type[] { dataFieldType }, expression);
                            }
                        }

                        context.Scope.Add(expression, typeof(DbTableColumn), column);
                    }
                }
            }

            return expression;
        }

        private static DbTableColumn GetColumnWithCheck(DbTableDataSourceDefinition ds, string dataFieldName)
        {
            // Names match case-insensitively under current-culture comparison, and the first
            // matching column wins.
            DbTableColumn column = ds.TableSchema.Columns.FirstOrDefault(c => string.Compare(c.ColumnName, dataFieldName, true) == 0);

            if (column == null)
            {
                throw SelleZo.Sequence.Utility.ThrowUtil.TableColumnDoesNotExist(dataFieldName);
            }

            return column;
        }

        private static Type GetDataFieldType(DbTableColumn column)
        {
            // The AllowDbNull flag is passed along so the mapped type can reflect the column's
            // nullability.
            return DbTypeConvertor.ToType(column.DbType, column.AllowDbNull);
        }
    }
}
