/*
 * Runs a configured data source through the OleDb provider. A DbDataSourceDefinition sets the
 * command type, timeout, parameters and result shape. Execute and GetSchemaTable evaluate its
 * command text and parameter value expressions with the context's expression parameters and build
 * a command. Execute then runs it according to ReturnType, while GetSchemaTable reads only column
 * metadata. Failures go to the event log and are rethrown unless the definition's
 * IgnoreDataSourceErrors is set, in which case the caller gets null.
 */
namespace SelleZo.Sequence.Data.OleDb
{
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Diagnostics;
    using System.Linq;

    using SelleZo.Sequence.Diagnostics;
	using System;
    
    public class OleDbDataSourceExecutor : DbDataSourceExecutor
    {
        /// <summary>
        /// Created once in the constructor from the definition's connection string and reused by
        /// every call on this executor, including the table operations of derived executors.
        /// </summary>
        internal OleDbDataProvider dataProvider;
        internal OleDbDataSourceExecutor(DbDataSourceDefinition dbDataSourceDefinition)
        {
            this.dbDataSourceDefinition = dbDataSourceDefinition;
            this.dataProvider = new OleDbDataProvider(this.dbDataSourceDefinition.ConnectionDefinition.ConnectionString);
        }

        public override object Execute()
        {
            // Runs with a new, default DataSourceExecutionContext, so expressions receive whatever
            // ExpressionParameters such a context holds.
            return Execute(new DataSourceExecutionContext());
        }

        public override object Execute(DataSourceExecutionContext context)
        {
            object result = null;
            string commandText = null;
            CommandType commandType = dbDataSourceDefinition.CommandType;
            // Materialised once so the command text expression and every parameter value
            // expression receive the same argument array.
            object[] expressionParameters = context.ExpressionParameters.ToArray();

            #region Get CommandText to be executed
            // A fixed CommandText wins; the expression is evaluated only when no fixed text is
            // set.
            if (this.dbDataSourceDefinition.CommandText != null)
            {
                commandText = this.dbDataSourceDefinition.CommandText;
            }
            else
            {
                commandText = this.dbDataSourceDefinition.CommandTextExpression.Invoke<string>(expressionParameters);
            }
            #endregion  

            #region Create command
            DbCommand commandExecutor = dataProvider.CreateCommandByCommandType(commandType, commandText);
            commandExecutor.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
            OleDbParameter[] parameterCollection = null;
            #endregion

            #region Add Parameters to the command
            // Parameters keep the definition's order, which matters because OleDb binds parameters
            // by position rather than by name.
            if (this.dbDataSourceDefinition.Parameters != null && this.dbDataSourceDefinition.Parameters.Count > 0)
            {
                parameterCollection = new OleDbParameter[this.dbDataSourceDefinition.Parameters.Count];
                for (int i = 0; i < this.dbDataSourceDefinition.Parameters.Count; i++)
                {
                    var definition = this.dbDataSourceDefinition.Parameters[i];
                    // Value holds an expression that is evaluated on every call; the other
                    // settings are copied as they stand.
                    parameterCollection[i] = new OleDbParameter
                    {
                        ParameterName = definition.ParameterName,
                        DbType = definition.DbType,
                        Direction = definition.Direction,
                        Size = definition.Size,
                        Value = definition.Value.Invoke<object>(expressionParameters)
                    };
                }
            }

            if (parameterCollection != null)
            {
                commandExecutor.Parameters.AddRange(parameterCollection);
            }
            #endregion
            
            try
            {
                // A ReturnType outside these cases leaves result null. The XmlReader throw sits
                // inside the try, so it is logged too and becomes a null result when errors are
                // ignored.
                switch (this.dbDataSourceDefinition.ReturnType)
                {
                    case DbReturnType.NonQuery:
                        result = dataProvider.ExecuteNonQuery(commandExecutor);
                        break;
                    case DbReturnType.Scalar:
                        result = dataProvider.ExecuteScalar(commandExecutor);
                        break;
                    case DbReturnType.DataReader:
                        result = dataProvider.ExecuteReader(commandExecutor);
                        break;
                    case DbReturnType.XmlReader:
                        throw new NotSupportedException("OleDb does not support XmlReader option.");
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(commandExecutor);
                        break;
                }
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError("OleDbDataSourceExecutor.Execute failed.", err);
                // With IgnoreDataSourceErrors set, the failure stops here and the method returns
                // the null result.
                if (!this.dbDataSourceDefinition.IgnoreDataSourceErrors)
                {
                    throw err;
                }
            }

            return result;
        }

        /// <summary>
        /// Column metadata of the data source's result, read without fetching rows. The command is
        /// built as in Execute.
        /// </summary>
        public override DataTable GetSchemaTable(DataSourceExecutionContext context)
        {
            object[] expressionParameters = context.ExpressionParameters.ToArray();
            // Same choice as Execute: the fixed CommandText, or else the evaluated expression.
            string commandText = this.dbDataSourceDefinition.CommandText ?? this.dbDataSourceDefinition.CommandTextExpression.Invoke<string>(expressionParameters);

            DbCommand command = dataProvider.CreateCommandByCommandType(this.dbDataSourceDefinition.CommandType, commandText);
            command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
            if (this.dbDataSourceDefinition.Parameters != null)
            {
                foreach (var definition in this.dbDataSourceDefinition.Parameters)
                {
                    // Each evaluated value passes through FixNull before it is bound, which
                    // Execute does not do.
                    command.Parameters.Add(new OleDbParameter
                    {
                        ParameterName = definition.ParameterName,
                        DbType = definition.DbType,
                        Direction = definition.Direction,
                        Size = definition.Size,
                        Value = FixNull(definition.Value.Invoke<object>(expressionParameters))
                    });
                }
            }

            try
            {
                // SchemaOnly asks the provider for column metadata without rows; the using block
                // disposes the reader once the schema table has been read.
                using (IDataReader reader = dataProvider.ExecuteReader(command, CommandBehavior.SchemaOnly))
                {
                    return reader.GetSchemaTable();
                }
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError("OleDbDataSourceExecutor.GetSchemaTable failed.", err);
                if (!this.dbDataSourceDefinition.IgnoreDataSourceErrors)
                {
                    throw;
                }
            }

            // Reached only when an error was logged and ignored.
            return null;
        }
    }
}
