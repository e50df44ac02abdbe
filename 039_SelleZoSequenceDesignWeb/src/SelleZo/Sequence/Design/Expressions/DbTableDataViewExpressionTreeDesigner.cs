/*
 * Lists the columns of a database table data source as child nodes. The expression is resolved
 * through the parse context scope to a DbTableDataSourceDefinition, and each schema column becomes
 * a data field node in schema order. Any other kind of data source adds nothing.
 */
using System;
using System.Data.SqlClient;
using System.Linq.Expressions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Expressions
{
    public class DbTableDataViewExpressionTreeDesigner : IExpressionTreeDesigner
    {
        #region IExpressionTreeDesigner Members

        public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            DbTableDataSourceDefinition dataSource = tree.ParseContext.Scope.Find(expression, typeof(DataSourceDefinition)) as DbTableDataSourceDefinition;

            if (dataSource != null)
            {
                foreach (DbTableColumn column in dataSource.TableSchema.Columns)
                {
                    //Name of the column in DB
                    string columnName = column.ColumnName;

                    IExpressionTreeNode colNode = tree.Factory.CreateDataFieldNode(columnName);
                    colNode.Text = columnName;
                    // With parent expression P and column a"b, this gives P["a""b"].
                    colNode.Expression = parentExpression + "[\"" + FixColumnName(columnName) + "\"]";
                    parent.AddChildNode(colNode);
                }
            }
        }

        #endregion

        private string FixColumnName(string columnName)
        {
            return columnName.Replace("\"", "\"\"");
        }
    }
}
