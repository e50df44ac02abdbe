/*
 * Runs a data source definition against Oracle. Each Execute or GetSchemaTable call builds a new
 * OracleDataProvider from the definition's connection string and a new command from CreateCommand.
 * Execute then runs the command according to the definition's return type, and GetSchemaTable runs
 * it in schema-only mode. Failures are logged to the event log and rethrown unless
 * IgnoreDataSourceErrors is set, in which case the caller gets null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Linq;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Data.Oracle
{
    public class OracleDataSourceExecutor : DbDataSourceExecutor
    {
        #region Constructors

        internal OracleDataSourceExecutor(DbDataSourceDefinition dbDataSourceDefinition)
        {
            // Kept in the inherited field that every method reads. A null definition is not
            // checked here and fails at the first Execute or GetSchemaTable call.
            this.dbDataSourceDefinition = dbDataSourceDefinition;
        }

        #endregion

        #region Methods

        public override object Execute()
        {
            // Delegates with a newly created default context.
            return Execute(new DataSourceExecutionContext());
        }

        /// <summary>
        /// Runs the command through the Oracle provider and returns what the definition's return
        /// type asks for; XML readers are not supported.
        /// </summary>
        public override object Execute(DataSourceExecutionContext context)
        {
            // Stays null when the return type matches no case, or when an error is ignored.
            object result = null;
            var dataProvider = new OracleDataProvider(this.dbDataSourceDefinition.ConnectionDefinition.ConnectionString);
            // Provider and command are built outside the try, so errors from evaluating the text
            // or parameter expressions bypass the ignore-errors handling and always propagate.
            DbCommand command = CreateCommand(dataProvider, context);

            try
            {
                switch (this.dbDataSourceDefinition.ReturnType)
                {
                    case DbReturnType.NonQuery:
                        // NonQuery and Scalar use base methods that OracleDataProvider does not
                        // override, so no cursor parameter is added for them.
                        result = dataProvider.ExecuteNonQuery(command);
                        break;
                    case DbReturnType.Scalar:
                        result = dataProvider.ExecuteScalar(command);
                        break;
                    case DbReturnType.DataReader:
                        // Goes through the provider override, so stored procedures get the ref
                        // cursor and the reader comes back wrapped and still open for the caller.
                        result = dataProvider.ExecuteReader(command);
                        break;
                    case DbReturnType.XmlReader:
                        // Thrown inside the try, so it is logged too and, when errors are ignored,
                        // Execute returns null.
                        throw new NotSupportedException("Oracle does not support XmlReader option.");
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(command);
                        break;
                }
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError("OracleDataSourceExecutor.Execute failed.", err);
                if (!this.dbDataSourceDefinition.IgnoreDataSourceErrors)
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Column metadata of the data source's result, read without fetching rows.
        /// </summary>
        public override DataTable GetSchemaTable(DataSourceExecutionContext context)
        {
            var dataProvider = new OracleDataProvider(this.dbDataSourceDefinition.ConnectionDefinition.ConnectionString);
            DbCommand command = CreateCommand(dataProvider, context);

            try
            {
                // This overload takes a CommandBehavior and is not one that OracleDataProvider
                // overrides, so no ref cursor parameter is added here.
                using (IDataReader reader = dataProvider.ExecuteReader(command, CommandBehavior.SchemaOnly))
                {
                    return reader.GetSchemaTable();
                }
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError("OracleDataSourceExecutor.GetSchemaTable failed.", err);
                if (!this.dbDataSourceDefinition.IgnoreDataSourceErrors)
                {
                    throw;
                }
            }

            // Reached only when an error was caught and ignored.
            return null;
        }

        /// <summary>
        /// The definition's command: its text (or text expression) and its parameters, valued from
        /// the context's expression parameters. A table name (TableDirect) is selected in full.
        /// </summary>
        private DbCommand CreateCommand(OracleDataProvider dataProvider, DataSourceExecutionContext context)
        {
            // Materialized once, so the command text expression and every parameter value
            // expression receive the same arguments.
            object[] expressionParameters = context.ExpressionParameters.ToArray();
            // CommandText takes precedence; the expression is evaluated only when the text is
            // null.
            string commandText = this.dbDataSourceDefinition.CommandText ?? this.dbDataSourceDefinition.CommandTextExpression.Invoke<string>(expressionParameters);
            CommandType commandType = this.dbDataSourceDefinition.CommandType;
            if (commandType == CommandType.TableDirect)
            {
                commandType = CommandType.Text;
                // A TableDirect command with text EMPLOYEES becomes the Text command SELECT * FROM
                // EMPLOYEES; the name is concatenated exactly as given.
                commandText = "SELECT * FROM " + commandText;
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(commandType, commandText);
            command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
            if (this.dbDataSourceDefinition.Parameters != null)
            {
                foreach (var definition in this.dbDataSourceDefinition.Parameters)
                {
                    // Each value expression is evaluated now with the context's arguments and
                    // passed through FixNull. The values therefore reflect the context at the
                    // moment the command is built.
                    command.Parameters.Add(new OracleParameter
                    {
                        ParameterName = definition.ParameterName,
                        DbType = definition.DbType,
                        Direction = definition.Direction,
                        Size = definition.Size,
                        Value = FixNull(definition.Value.Invoke<object>(expressionParameters))
                    });
                }
            }
            return command;
        }

        #endregion
    }
}
