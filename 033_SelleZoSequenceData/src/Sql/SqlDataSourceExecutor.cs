/*
 * Runs a database data source definition against SQL Server through a SqlDataProvider built from
 * the definition's connection string. Execute and GetSchemaTable build their command the same way.
 * They resolve the command text, either the literal text or an evaluated expression. A TableDirect
 * definition is rewritten into a SELECT over that table. They then create one SqlParameter per
 * defined parameter, with its value taken from the execution context or from the definition's
 * expression. Execute dispatches on the definition's return type and can copy output parameters
 * back into the context, while GetSchemaTable reads only column metadata. Failures in the provider
 * call are logged and rethrown unless the definition says to ignore them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Sql
{
    public class SqlDataSourceExecutor : DbDataSourceExecutor, IDbDataSourceExecutorEx
    {
        #region Data members

        /// <summary>
        /// One provider per executor, bound in the constructor to this definition's connection
        /// string; both Execute and GetSchemaTable create and run their commands through it.
        /// </summary>
        internal SqlDataProvider dataProvider;

        /// <summary>
        /// Every instance reports the shared SqlDbRetryErrorPolicy singleton, so retry decisions
        /// for SQL sources use its list of transient error numbers plus TimeoutException.
        /// </summary>
        public override IRetryErrorDetectionPolicy ErrorDetection { get { return SqlDbRetryErrorPolicy.Instance; } }
        #endregion

        #region Construction

        /// <summary>
        /// Reads ConnectionDefinition.ConnectionString here, so a definition without a
        /// ConnectionDefinition throws at construction rather than at execution.
        /// </summary>
        internal SqlDataSourceExecutor(DbDataSourceDefinition dbDataSourceDefinition)
        {
            // NOLOCK reads stay off until a caller sets UseNoLock, either internally or through
            // IDbDataSourceExecutorEx.
            this.UseNoLock = false;
            this.dbDataSourceDefinition = dbDataSourceDefinition;

            // No caching, need the actual object to get the connectionstring.
            this.dataProvider = new SqlDataProvider(this.dbDataSourceDefinition.ConnectionDefinition.ConnectionString);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Result in the primitive .NET type or list of primitive .NET types based on the
        /// DataExecutionType
        /// </summary>
        /// <returns>An object containing the result of the execution.</returns>
        public override Object Execute() { return this.Execute(new DataSourceExecutionContext()); }

        /// <summary>
        /// Result in the primitive .NET type or list of primitive .NET types based on the
        /// DataExecutionType
        /// </summary>
        /// <returns>An object containing the result of the execution.</returns>
        public override Object Execute(DataSourceExecutionContext context)
        {
            Object result = null;
            string commandText = null;
            var commandType = this.dbDataSourceDefinition.CommandType;
            // Materialized once, so the same argument array goes to every expression evaluated
            // below: the command text expression and each parameter value expression.
            var expressionParameters = context.ExpressionParameters.ToArray();

            // Only a null CommandText falls back to evaluating CommandTextExpression; any non-null
            // literal is used as it stands.
            if (this.dbDataSourceDefinition.CommandText != null)
                commandText = this.dbDataSourceDefinition.CommandText;
            else
                commandText = this.dbDataSourceDefinition.CommandTextExpression.Invoke<string>(context.ThrowOnErrorInvoking, expressionParameters);

            // Construct DBCommand object that can be passed to DataProvider.

            // Process Table data source executor with Text command type.
            if (commandType == CommandType.TableDirect)
            {
                // For TableDirect the command text is treated as a table name, and the command is
                // sent as plain Text.
                commandType = CommandType.Text;
                string noLock = String.Empty;
                // If UseNoLock then return the data ignoring the lock of the executing transaction at that time.
                if (this.UseNoLock) noLock = "WITH(NOLOCK)";
                // Example: table name Orders with UseNoLock set gives SELECT * FROM [Orders]
                // WITH(NOLOCK); without it the hint slot is empty and the text ends in a space.
                commandText = String.Format("SELECT * FROM [{0}] {1}", commandText, noLock);
            }

            // The provider builds the DbCommand from the possibly rewritten type and text; the
            // timeout and parameters are attached to that command afterwards.
            var command = this.dataProvider.CreateCommandByCommandType(commandType, commandText);

            // The timeout comes from the definition, not from the execution context.
            command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;

            // Add parameters to the DBCommand object.
            SqlParameter[] parms = null;

            // With no defined parameters the command runs with none, even if the context carries
            // execution parameters; context entries without a matching definition are never bound.
            if (this.dbDataSourceDefinition.Parameters != null && this.dbDataSourceDefinition.Parameters.Count > 0)
            {
                parms = new SqlParameter[this.dbDataSourceDefinition.Parameters.Count];

                for (int i = 0; i < this.dbDataSourceDefinition.Parameters.Count; i++)
                {
                    string parameterName = this.dbDataSourceDefinition.Parameters[i].ParameterName;

                    parms[i] = new SqlParameter();
                    parms[i].ParameterName = parameterName;
                    parms[i].DbType = this.dbDataSourceDefinition.Parameters[i].DbType;
                    // Direction matters after the call: only Output and InputOutput parameters are
                    // collected into the context's output parameters.
                    parms[i].Direction = this.dbDataSourceDefinition.Parameters[i].Direction;

                    // Set the size and precision only if they are specified.
                    parms[i].Size = this.dbDataSourceDefinition.Parameters[i].Size;
                    parms[i].Precision = this.dbDataSourceDefinition.Parameters[i].Precision;

                    object executionParameterValue;
                    SqExpression paramValue = null;

                    // Resolution for one parameter, in order. A context entry that is an
                    // SqExpression is evaluated. A context entry that is null or its type's
                    // default is replaced by the definition's expression when
                    // AllowDefaultValuesOverrides is set. Any other context entry is bound as
                    // given. With no context entry, the definition's expression is used. Example:
                    // the context holds 0 for @Count, overrides are allowed and the definition
                    // expression yields 5, so 5 is bound.
                    if (context.ExecutionParameters.TryGetValue(parameterName, out executionParameterValue))
                    {
                        paramValue = executionParameterValue as SqExpression;

                        // Default detection uses the boxed value's runtime type, so an int 0,
                        // false or Guid.Empty all count as unset and are overridden while
                        // AllowDefaultValuesOverrides is on.
                        if (paramValue == null && context.AllowDefaultValuesOverrides
                            && (executionParameterValue == null || executionParameterValue.Equals(TypeUtil.GetDefaultValue(executionParameterValue.GetType()))))
                        {
                            paramValue = this.dbDataSourceDefinition.Parameters[i].Value;
                        }
                    }
                    else
                    {
                        // If the definition has no expression either, paramValue stays null and
                        // executionParameterValue keeps the null that the failed TryGetValue left
                        // in it.
                        paramValue = this.dbDataSourceDefinition.Parameters[i].Value;
                    }

                    if (paramValue != null)
                    {
                        // The evaluated result replaces the raw value, so an SqExpression from the
                        // context is bound by its result, never as the expression object itself.
                        executionParameterValue = paramValue.Invoke<object>(context.ThrowOnErrorInvoking, expressionParameters);
                    }

                    // FixNull is applied only to the bound value; the copy written back into the
                    // context below is the unconverted one.
                    parms[i].Value = FixNull( executionParameterValue );
                    
                    if (context.AllowDefaultValuesOverrides)
                    {
                        // Writes the resolved value back under the same name. After this call the
                        // context holds evaluated values instead of expressions or defaults, and a
                        // later run with the same context binds them as given.
                        context.ExecutionParameters[parameterName] = executionParameterValue;
                    }
                }

                if (parms.Length > 0)
                    command.Parameters.AddRange(parms);
            }

            // Call proper DataProvider method based on the return type.
            try
            {
                // Any return type not listed leaves result null. Readers returned for DataReader
                // and XmlReader are not disposed here; the caller receives and owns them.
                switch (this.dbDataSourceDefinition.ReturnType)
                {
                    case DbReturnType.NonQuery:
                        result = this.dataProvider.ExecuteNonQuery(command);
                        break;
                    case DbReturnType.Scalar:
                        result = this.dataProvider.ExecuteScalar(command);
                        break;
                    case DbReturnType.DataReader:
                        result = this.dataProvider.ExecuteReader(command);
                        break;
                    case DbReturnType.XmlReader:
                        result = this.dataProvider.ExecuteXmlReader(command);
                        break;
                    case DbReturnType.DataSet:
                        result = this.dataProvider.ExecuteDataSet(command);
                        break;
                }

                // Runs only after a successful provider call. The DbParameter objects themselves
                // are stored, keyed by parameter name, so the caller reads their Value from them.
                if (context.RetrieveOutputParameters)
                {
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction == System.Data.ParameterDirection.Output || param.Direction == System.Data.ParameterDirection.InputOutput)
                        {
                            context.OutputParameters[param.ParameterName] = param;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the provider call and the output collection sit inside the try. Errors from
                // evaluating expressions or building the command propagate whatever
                // IgnoreDataSourceErrors says.
                DiagnosticUtility.EventLog.LogError("SqlDataSourceExecutor.Execute failed.", ex);

                // When errors are ignored, execution falls through and returns result, which is
                // still null if the provider call threw.
                if (!this.dbDataSourceDefinition.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the same kind of command as Execute but returns only the result's column metadata
        /// as a DataTable, or null when an error is logged and ignored.
        /// </summary>
        public override DataTable GetSchemaTable(DataSourceExecutionContext context)
        {
            string commandText = null;
            var commandType = this.dbDataSourceDefinition.CommandType;
            var expressionParameters = context.ExpressionParameters.ToArray();

            if (this.dbDataSourceDefinition.CommandText != null)
                commandText = this.dbDataSourceDefinition.CommandText;
            else
                commandText = this.dbDataSourceDefinition.CommandTextExpression.Invoke<string>(context.ThrowOnErrorInvoking, expressionParameters);

            // Process Table data source executor with Text command type.
            if (commandType == CommandType.TableDirect)
            {
                commandType = CommandType.Text;
                // Unlike Execute, the table name is not bracketed and no NOLOCK hint is added:
                // Orders gives SELECT * FROM Orders.
                commandText = "SELECT * FROM " + commandText;
            }

            // Construct DBCommand object that can be passed to DataProvider.
            var command = this.dataProvider.CreateCommandByCommandType(commandType, commandText);

            command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;

            // Add parameters to the DBCommand object.
            SqlParameter[] parms = null;

            if (this.dbDataSourceDefinition.Parameters != null && this.dbDataSourceDefinition.Parameters.Count > 0)
            {
                parms = new SqlParameter[this.dbDataSourceDefinition.Parameters.Count];

                for (int i = 0; i < this.dbDataSourceDefinition.Parameters.Count; i++)
                {
                    string parameterName = this.dbDataSourceDefinition.Parameters[i].ParameterName;

                    parms[i] = new SqlParameter();
                    parms[i].ParameterName = parameterName;
                    parms[i].DbType = this.dbDataSourceDefinition.Parameters[i].DbType;
                    parms[i].Direction = this.dbDataSourceDefinition.Parameters[i].Direction;

                    parms[i].Size = this.dbDataSourceDefinition.Parameters[i].Size;
                    parms[i].Precision = this.dbDataSourceDefinition.Parameters[i].Precision;

                    object executionParameterValue;

                    // Simpler resolution than Execute: a context SqExpression is evaluated and any
                    // other context value, null or default included, is bound as given; there is
                    // no default override and nothing is written back into the context.
                    if (context.ExecutionParameters.TryGetValue(parameterName, out executionParameterValue))
                    {
                        var paramValue = executionParameterValue as SqExpression;

                        if (paramValue != null)
                        {
                            var value = FixNull(paramValue.Invoke<object>(context.ThrowOnErrorInvoking, expressionParameters));

                            parms[i].Value = value;
                        }
                        else
                        {
                            var value = FixNull(executionParameterValue);

                            parms[i].Value = value;
                        }
                    }
                    else
                    {
                        // Falls back to the definition's value expression when the context has no
                        // entry for it; a definition without one binds null.
                        var paramValue = this.dbDataSourceDefinition.Parameters[i].Value;
                        var value = FixNull(paramValue != null ? paramValue.Invoke<object>(context.ThrowOnErrorInvoking, expressionParameters) : null);

                        parms[i].Value = value;
                    }
                }

                if (parms.Length > 0)
                    command.Parameters.AddRange(parms);
            }

            // Call proper DataProvider method based on the return type.
            try
            {
                // SchemaOnly asks for column information without reading rows, and CloseConnection
                // ties the connection to the reader, so disposing the reader at the end of this
                // block also closes the connection.
                using (var reader = this.dataProvider.ExecuteReader(command, CommandBehavior.SchemaOnly | CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    return reader.GetSchemaTable();
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("SqlDataSourceExecutor.Execute failed.", ex);

                if (!this.dbDataSourceDefinition.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Read only in Execute's TableDirect branch; set by internal callers or through the
        /// interface implementation below.
        /// </summary>
        internal bool UseNoLock { get; set; }

        /// <summary>
        /// Explicit implementation that forwards to the internal property, so code outside the
        /// assembly changes it only through IDbDataSourceExecutorEx.
        /// </summary>
        bool IDbDataSourceExecutorEx.UseNoLock
        {
            get
            {
                return UseNoLock;
            }
            set
            {
                UseNoLock = value;
            }
        }
    }
}
