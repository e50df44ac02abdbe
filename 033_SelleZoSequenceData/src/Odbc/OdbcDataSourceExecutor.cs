/*
 * Runs a database data source definition over ODBC and reads its result column schema. Execute
 * builds an OdbcCommand from the definition. Parameter values are evaluated against the context's
 * expression parameters, and so is the command text when no literal text is given; the text is
 * then rewritten for stored procedures and table names. The definition's ReturnType picks how the
 * command runs and what comes back. Failures are logged through the diagnostic event log and
 * rethrown unless the definition says to ignore data source errors, in which case null is
 * returned.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Data.Odbc
{
	/// <summary>
	/// Executes a given <see cref="DataSourceDefinition"/>. 
	/// </summary>
	public class OdbcDataSourceExecutor : DbDataSourceExecutor
	{
		/// <summary>
		/// Creates a new instance of the <see cref="OdbcDataSourceExecutor"/>.
		/// </summary>
		internal OdbcDataSourceExecutor(DbDataSourceDefinition dbDataSourceDefinition)
		{
			this.dbDataSourceDefinition = dbDataSourceDefinition;
		}

		/// <summary>
		/// Executes the data source and returns the result.
		/// </summary>
		public override object Execute()
		{
			return Execute(new DataSourceExecutionContext());
		}

		/// <summary>
		/// Executes the data source with regards to the specified context.
		/// </summary>
		public override object Execute(DataSourceExecutionContext context)
		{
			object result = null;
			// Evaluated once and shared by every parameter value and by the command text
			// expression.
			object[] args = context.ExpressionParameters.ToArray();
			OdbcConnection cn = new OdbcConnection(dbDataSourceDefinition.ConnectionDefinition.ConnectionString);
			OdbcParameter[] parameters = null;

			if (dbDataSourceDefinition.Parameters != null && dbDataSourceDefinition.Parameters.Count > 0)
			{
				parameters = new OdbcParameter[dbDataSourceDefinition.Parameters.Count];

				for (int index = 0; index < dbDataSourceDefinition.Parameters.Count; index++)
				{
					parameters[index] = new OdbcParameter();
					parameters[index].ParameterName = dbDataSourceDefinition.Parameters[index].ParameterName;
					parameters[index].DbType = dbDataSourceDefinition.Parameters[index].DbType;
					parameters[index].Direction = dbDataSourceDefinition.Parameters[index].Direction;
					parameters[index].Size = dbDataSourceDefinition.Parameters[index].Size;
					parameters[index].Precision = dbDataSourceDefinition.Parameters[index].Precision;
					parameters[index].Scale = dbDataSourceDefinition.Parameters[index].Scale;
					// Each value comes from the definition's expression invoked with the context
					// arguments at execution time.
					parameters[index].Value = dbDataSourceDefinition.Parameters[index].Value.Invoke<object>(args);
				}
			}
			OdbcCommand cmd = new OdbcCommand();
			cmd.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
			cmd.Connection = cn;

			if (dbDataSourceDefinition.CommandText != null)
				cmd.CommandText = dbDataSourceDefinition.CommandText;
			else
				cmd.CommandText = dbDataSourceDefinition.CommandTextExpression.Invoke<string>(args);

			if (parameters != null)
				cmd.Parameters.AddRange(parameters);

			switch (dbDataSourceDefinition.CommandType)
			{
				case CommandType.Text:
					cmd.CommandType = dbDataSourceDefinition.CommandType;
					break;

				case CommandType.StoredProcedure:
					// ODBC calls procedures through the escape syntax with positional ? markers,
					// so parameters bind by their order in the array, not by their names. A
					// procedure GetOrders with three parameters becomes {call GetOrders(?,?,?)},
					// and with none it becomes {call GetOrders}.
					StringBuilder commandBuilder = new StringBuilder("{");

					// Add call string
					commandBuilder.AppendFormat("call {0}", cmd.CommandText);

					// Parameters or not ...
					int numberOfParams = parameters != null ? parameters.Length : 0;
					if (numberOfParams > 0)
					{
						commandBuilder.Append("(");
						for (int i = 0; i < numberOfParams; i++)
						{
							if (i < numberOfParams - 1) commandBuilder.Append("?,");
							else commandBuilder.Append("?");
						}
						commandBuilder.Append(")");
					}
					commandBuilder.Append("}");

					cmd.CommandText = commandBuilder.ToString();
					cmd.CommandType = dbDataSourceDefinition.CommandType;
					break;

				case CommandType.TableDirect:
					// A table name is turned into a plain SELECT of every column and sent as text.
					cmd.CommandType = CommandType.Text;
					cmd.CommandText = "SELECT * FROM " + cmd.CommandText;
					break;
			}

			try
			{
				cn.Open();

				switch (dbDataSourceDefinition.ReturnType)
				{
					case DbReturnType.NonQuery:
						result = cmd.ExecuteNonQuery();
						break;
					case DbReturnType.Scalar:
						result = cmd.ExecuteScalar();
						break;
					case DbReturnType.DataReader:
						// CloseConnection ties the connection to the reader: the finally block
						// leaves the connection open, and closing the returned reader closes it.
						result = cmd.ExecuteReader(CommandBehavior.CloseConnection);
						break;
					case DbReturnType.XmlReader:
						throw new NotSupportedException("Odbc does not support XmlReader option.");
					case DbReturnType.DataSet:
						// Fill a new data set with the results and return it.
						DataSet ds = new DataSet();
						OdbcDataAdapter da = new OdbcDataAdapter(cmd);
						da.Fill(ds);
						result = ds;
						break;
				}
			}
			catch (Exception ex)
			{
				DiagnosticUtility.EventLog.LogError("OdbcDataSourceExecutor.Execute failed.", ex);

				// When errors are ignored, execution carries on and returns the null result.
				if (!dbDataSourceDefinition.IgnoreDataSourceErrors)
				{
					throw ex;
				}
			}
			finally
			{
				// NonQuery, Scalar and DataSet results are complete before the connection closes
				// here, while the reader case keeps the connection open for the caller.
				if (cn != null && dbDataSourceDefinition.ReturnType != DbReturnType.DataReader && dbDataSourceDefinition.ReturnType != DbReturnType.XmlReader)
				{
					cn.Close();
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
			object[] args = context.ExpressionParameters.ToArray();
			string commandText = dbDataSourceDefinition.CommandText ?? dbDataSourceDefinition.CommandTextExpression.Invoke<string>(args);

			using (OdbcConnection cn = new OdbcConnection(dbDataSourceDefinition.ConnectionDefinition.ConnectionString))
			using (OdbcCommand cmd = cn.CreateCommand())
			{
				cmd.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
				// Parameters are copied as in Execute, but each value passes through FixNull.
				int numberOfParams = dbDataSourceDefinition.Parameters == null ? 0 : dbDataSourceDefinition.Parameters.Count;
				for (int index = 0; index < numberOfParams; index++)
				{
					var definition = dbDataSourceDefinition.Parameters[index];
					cmd.Parameters.Add(new OdbcParameter
					{
						ParameterName = definition.ParameterName,
						DbType = definition.DbType,
						Direction = definition.Direction,
						Size = definition.Size,
						Value = FixNull(definition.Value.Invoke<object>(args))
					});
				}

				switch (dbDataSourceDefinition.CommandType)
				{
					case CommandType.StoredProcedure:
						// Uses the same escape syntax as Execute, so two parameters give {call
						// name(?,?)}. With TableDirect the command type stays at its default of
						// Text.
						cmd.CommandText = "{call " + commandText + (numberOfParams > 0 ? "(" + string.Join(",", Enumerable.Repeat("?", numberOfParams)) + ")" : string.Empty) + "}";
						cmd.CommandType = CommandType.StoredProcedure;
						break;
					case CommandType.TableDirect:
						cmd.CommandText = "SELECT * FROM " + commandText;
						break;
					default:
						cmd.CommandText = commandText;
						break;
				}

				try
				{
					cn.Open();
					// SchemaOnly asks for column metadata without fetching rows. The reader is
					// disposed here, and the using blocks dispose the command and connection
					// before returning.
					using (OdbcDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
					{
						return reader.GetSchemaTable();
					}
				}
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError("OdbcDataSourceExecutor.GetSchemaTable failed.", ex);
					if (!dbDataSourceDefinition.IgnoreDataSourceErrors)
						throw;
				}
			}

			// Reached only when an error was logged and ignored.
			return null;
		}
	}
}
