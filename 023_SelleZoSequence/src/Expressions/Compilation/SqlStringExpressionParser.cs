/*
 * Parses a string expression whose text becomes an SQL command run against the configured
 * database. Values added to the text are not written inline but turned into numbered provider
 * parameters. The compiled expression constructs the matching writer and calls its parameterless
 * Execute. A "sqlt:" prefix selects the table writer, whose result is exposed as enumerable data
 * rows; any other text selects the scalar writer.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Expressions.Compilation
{
    internal sealed class SqlStringExpressionParser :
        StringExpressionParser
    {
        private DbReturnType returnType;

        public SqlStringExpressionParser(string expression, ExpressionParseContext context) : base(expression, context)
        {
            // The prefix test ignores case, so "SQLT:" also yields a table result.
            returnType = expression.StartsWith("sqlt:", StringComparison.InvariantCultureIgnoreCase) ? DbReturnType.DataSet : DbReturnType.Scalar;
        }

        private abstract class SqlExpressionWriter : StringExpressionWriter
        {
            private List<DbParameter> parameters;
            private DbProviderFactory factory;

            protected abstract object Execute(DbCommand command);

            protected SqlExpressionWriter()
            {
                parameters = new List<DbParameter>();

                // The provider factory comes from the configured provider name and later creates
                // both the parameters and the connection.
                DatabaseConfigurationElement providerElement = ConfigUtil.GetDatabase();

                factory = DbProviderFactories.GetFactory(providerElement.Provider);
            }

            public override void AppendValue(object value)
            {
                // The name uses the count before adding, so the first value becomes @p0 and the
                // second @p1; only the name enters the SQL text.
                string name = String.Format(CultureInfo.InvariantCulture, "@p{0}", parameters.Count);

                DbParameter parameter = factory.CreateParameter();
                parameter.ParameterName = name;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = value;
                
                parameters.Add(parameter);

                base.AppendValue(name);
            }

            public override string ToString()
            {
                // Converting the writer to text runs the query; a null result becomes the empty
                // string.
                object result = Execute();

                return result != null ? result.ToString() : String.Empty;
            }

            public object Execute()
            {
                DatabaseConfigurationElement providerElement = ConfigUtil.GetDatabase();

                using (DbConnection connection = factory.CreateConnection())
                {
                    connection.ConnectionString = providerElement.ConnectionString;
                    connection.Open();
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.Connection = connection;
                        command.CommandType = CommandType.Text;
                        // base.ToString() gives the built SQL text; calling this.ToString() here
                        // would run the query again recursively.
                        command.CommandText = base.ToString();
                        command.Parameters.AddRange(parameters.ToArray());
                        return Execute(command);
                    }
                }
            }
        }

        private class ScalarSqlExpressionWriter : SqlExpressionWriter
        {
            protected override object Execute(DbCommand command)
            {
                return command.ExecuteScalar();
            }
        }

        private class TableSqlExpressionWriter : SqlExpressionWriter
        {
            protected override object Execute(DbCommand command)
            {
                // CloseConnection ties closing the connection to disposing the reader; the outer
                // using in Execute also disposes it.
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    DataSet set = new DataSet();
                    DataTable dataTable = new DataTable();

                    set.Tables.Add(dataTable);
                    // Constraint enforcement is switched off before loading so the rows are
                    // accepted without constraint checks.
                    set.EnforceConstraints = false;

                    dataTable.Load(reader);

                    return dataTable;
                }
            }
        }

        private Type ExpressionWriterType => returnType == DbReturnType.DataSet ? typeof(TableSqlExpressionWriter) : typeof(ScalarSqlExpressionWriter);

        protected override Expression CreateWriterExpression()
        {
            return Expression.New(ExpressionWriterType);
        }

        protected override Expression CreateResultExpression(Expression instance)
        {
            // Type.EmptyTypes selects the public parameterless Execute rather than the protected
            // overload that takes a DbCommand.
            Expression resultExpression = Expression.Call(Expression.Convert(instance, ExpressionWriterType),
                ExpressionWriterType.GetMethod("Execute", Type.EmptyTypes));

            // For table results the object is cast to DataTable and wrapped by AsEnumerable,
            // giving a sequence of DataRow.
            if (returnType == DbReturnType.DataSet)
                resultExpression = Expression.Call(typeof(System.Data.DataTableExtensions), "AsEnumerable", Type.EmptyTypes, Expression.Convert(resultExpression, typeof(DataTable)));

            return resultExpression;
        }
    }
}
