/*
 * Prepares stored-procedure commands for the SP combo box editor. Each BuildCommand overload opens
 * a connection, asks the server for the procedure's parameters, drops @RETURN_VALUE and closes the
 * connection again, so returned commands hold a closed connection. Two overloads also write the
 * parameters as a Parameters/Parameter XML string with Name, Type, Size and Value children.
 * ValidateStoredProcedure checks a built command for the paging and search parameters and, through
 * GetSchemaTable, runs it once to see whether its result has fldId. Failures are logged, not
 * thrown, so callers see an empty command, null XML or a null schema instead of an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Utility;
using System.Xml.XPath;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls
{
	internal class CommandBuilder
	{
		/// <summary>
		/// Builds a SqlCommand object to a defined stored procedure in the database
		/// </summary>
		/// <param name="SPName">Stored Procedure name</param>
		/// <returns>Sql Command object of stored procedure with parameters</returns>
		internal static SqlCommand BuildCommand(string SPName)
		{	
			// The connection is created even for a null or empty name; in that case it is never
			// opened and the command comes back with no parameters.
			SqlConnection sqlconn = new SqlConnection(Util.GetConnectionString());
			SqlCommand cmd = new SqlCommand(SPName, sqlconn);
			cmd.CommandType = CommandType.StoredProcedure;

			try
			{	
				if ((SPName != null) && (SPName.Length > 0))
				{
					sqlconn.Open();
					// DeriveParameters needs the open connection; it fills cmd.Parameters from the
					// server's definition of the procedure, including the return-value entry
					// removed next.
					SqlCommandBuilder.DeriveParameters(cmd);
					
					cmd.Parameters.RemoveAt("@RETURN_VALUE");

					foreach (SqlParameter p in cmd.Parameters)
					{
						// Derived parameters start without values; DBNull lets the command run
						// with SQL NULL for every argument the caller leaves unset.
						if (p.Value == null)
						{
							p.Value = DBNull.Value;
						}
					}
				}
			}
			catch(Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/CommandBuilder.cs", "BuildCommand");
			}
			finally
			{
				if (sqlconn != null)
				{
					// Because the connection is closed here, the caller must open cmd.Connection
					// again before executing.
					sqlconn.Close();
				}
			}

			return cmd;
		}

		/// <summary>
		/// Uses the same derivation as above and adds an XML description of the parameters the user
		/// may configure, with values taken from the combo field's data source definition. On any
		/// failure the returned command is a new one with empty text and no connection, and
		/// xmlParameters stays null.
		/// </summary>
		internal static SqlCommand BuildCommand(string SPName, SPComboField spComboField, out string xmlParameters)
		{
			SqlConnection sqlconn = new SqlConnection(Util.GetConnectionString());
			SqlCommand cmd = new SqlCommand(SPName, sqlconn);
			cmd.CommandType = CommandType.StoredProcedure;
			XmlWriter xmlw = null;
			xmlParameters = null;

			try
			{
				if (!String.IsNullOrEmpty(SPName))
				{
					sqlconn.Open();

					// The cast expects the field's data source to be a DbDataSourceDefinition; any
					// other type ends in the catch.
					DbDataSourceDefinition ds = (DbDataSourceDefinition)spComboField.DataSource;

					SqlCommandBuilder.DeriveParameters(cmd);
					cmd.Parameters.RemoveAt("@RETURN_VALUE");

					StringBuilder sb = new StringBuilder();
					XmlWriterSettings settings = new XmlWriterSettings();
					// With the declaration omitted, the string is a bare Parameters fragment.
					settings.OmitXmlDeclaration = true;
					xmlw = XmlWriter.Create(sb, settings);
					
					xmlw.WriteStartElement("Parameters");

					foreach (SqlParameter param in cmd.Parameters)
					{
						string paramName = param.ParameterName;
						// This case-insensitive check skips the four paging and search parameters
						// that ValidateStoredProcedure requires. For example, a procedure with
						// @pageNum, @pageSize, @searchValue, @fieldValue and @regionId yields a
						// single Parameter element, for @regionId.
						if (String.Compare(paramName, "@fieldValue", true) != 0 &&
							String.Compare(paramName, "@pageNum", true) != 0 &&
							String.Compare(paramName, "@pageSize", true) != 0 &&
							String.Compare(paramName, "@searchValue", true) != 0)
						{
							xmlw.WriteStartElement("Parameter");
							xmlw.WriteStartElement("Name");
							xmlw.WriteString(param.ParameterName);
							xmlw.WriteEndElement();
							xmlw.WriteStartElement("Type");
							// This is the lowercased DbType name, not the SQL type name:
							// DbType.Int32 becomes "int32".
							xmlw.WriteString(param.DbType.ToString().ToLower());
							xmlw.WriteEndElement();
							xmlw.WriteStartElement("Size");
							xmlw.WriteString(param.Size.ToString());
							xmlw.WriteEndElement();
							xmlw.WriteStartElement("Value");
							// The lookup uses the exact derived name, @ included; a parameter the
							// data source does not define gets an empty Value element.
							if (!ds.Parameters.Contains(paramName))
							{
								xmlw.WriteString(String.Empty);
							}
							else
							{
								xmlw.WriteString(ds.Parameters[paramName].Value.ToString());
							}
							xmlw.WriteEndElement();

							xmlw.WriteEndElement();
						}
					}
					xmlw.WriteEndElement();
					// Flush pushes buffered output into sb before it is read.
					xmlw.Flush();

					xmlParameters = sb.ToString();
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/CommandBuilder.cs", "BuildCommand");
				cmd = new SqlCommand("");
			}
			finally
			{
				if (sqlconn != null)
				{
					sqlconn.Close();
				}
				if (xmlw != null && xmlw.WriteState != WriteState.Closed)
				{
					xmlw.Close();
				}
			}

			return cmd;
		}

		/// <summary>
		/// Writes every derived parameter, paging ones included, and fills each Value from doc by a
		/// case-insensitive name match, leaving it empty when doc has no match. Failure is handled
		/// as in the overload above.
		/// </summary>
		internal static SqlCommand BuildCommand(string SPName, out string xmlParameters, out XmlDocument doc)
		{
			SqlConnection sqlconn = new SqlConnection(Util.GetConnectionString());
			SqlCommand cmd = new SqlCommand(SPName, sqlconn);
			cmd.CommandType = CommandType.StoredProcedure;
			xmlParameters = null;
			doc = new XmlDocument();

			XmlTextWriter xmlw = null;
			StringWriter sw = null;

			try
			{
				if ((SPName != null) && (SPName.Length > 0))
				{
					sqlconn.Open();
					SqlCommandBuilder.DeriveParameters(cmd);
					
					cmd.Parameters.RemoveAt("@RETURN_VALUE");

					foreach (SqlParameter p in cmd.Parameters)
					{
						if (p.Value == null)
						{
							p.Value = DBNull.Value;
						}
					}

					if (xmlParameters != null && xmlParameters.Length > 0)
					{
						doc = new XmlDocument();
						using (System.Xml.XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(xmlParameters))) {
							doc.Load(reader);
						}
					}

					StringBuilder sb = new StringBuilder();
					sw = new StringWriter(sb);
					xmlw = new XmlTextWriter(sw);
					xmlw.WriteStartElement("Parameters");
					foreach (SqlParameter param in cmd.Parameters)
					{
						string propName = param.ParameterName.ToLower();
						xmlw.WriteStartElement("Parameter");
						xmlw.WriteStartElement("Name");
						xmlw.WriteString(param.ParameterName);
						xmlw.WriteEndElement();
						xmlw.WriteStartElement("Type");
						xmlw.WriteString(param.DbType.ToString().ToLower());
						xmlw.WriteEndElement();
						xmlw.WriteStartElement("Size");
						xmlw.WriteString(param.Size.ToString());
						xmlw.WriteEndElement();
						xmlw.WriteStartElement("Value");

						// translate lowercases the stored Name, and ParameterName is lowered too,
						// so a stored "@PageNum" matches the parameter @pageNum.
						XmlNode n = doc.SelectSingleNode(string.Format("//Parameters/Parameter[translate(Name/text(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz') = \"{0}\"]/Value", param.ParameterName.ToLower()));
						if (n == null)
						{
							xmlw.WriteString(string.Empty);
						}
						else
						{
							xmlw.WriteString(n.InnerText);
						}

						xmlw.WriteEndElement();

						xmlw.WriteEndElement();
					}
					xmlw.WriteEndElement();
					xmlParameters = sb.ToString();
				}
			}
			catch(Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/CommandBuilder.cs", "BuildCommand");
				cmd = new SqlCommand("");
			}
			finally
			{
				if (sqlconn != null)
				{
					sqlconn.Close();
				}
				if (xmlw != null && xmlw.WriteState != WriteState.Closed)
				{
					xmlw.Close();
				}
				if (sw != null)
				{
					sw.Close();
				}
			}

			return cmd;
		}

		/// <summary>
		/// Checks whether the stored procedure defined as the SPComboBox source stored procedure is
		/// formally correct or not.
		/// </summary>
		/// <param name="command">The stored procedure command object</param>
		/// <returns>Returns an empty string if stored procedure is correct</returns>
		internal static string ValidateStoredProcedure(SqlCommand command)
		{
			// Collects one message per failed rule; an empty result means the procedure passes
			// every check.
			StringBuilder errorMessage = new StringBuilder();

			// @pageSize and @pageNum must be int and @searchValue must map to DbType.String
			// (nvarchar); @fieldValue only has to exist.
			if (!command.Parameters.Contains("@pageSize") || command.Parameters["@pageSize"].DbType != DbType.Int32)
			{
				errorMessage.AppendFormat("Stored procedure '{0}' must have parameter '{1}' of type 'int'\nfor 'SP Combo Box' control of Sequence to use it successfully.\n", 
					command.CommandText, "@pageSize");
			}

			if (!command.Parameters.Contains("@pageNum") || command.Parameters["@pageNum"].DbType != DbType.Int32)
			{
				errorMessage.AppendFormat("Stored procedure '{0}' must have parameter '{1}' of type 'int'\nfor 'SP Combo Box' control of Sequence to use it successfully.\n",
					command.CommandText, "@pageNum");
			}

			if (!command.Parameters.Contains("@searchValue") || command.Parameters["@searchValue"].DbType != DbType.String)
			{
				errorMessage.AppendFormat("Stored procedure '{0}' must have parameter '{1}' of type 'nvarchar'\nfor 'SP Combo Box' control of Sequence to use it successfully.\n",
					command.CommandText, "@searchValue");
			}

			if (!command.Parameters.Contains("@fieldValue"))
			{
				errorMessage.AppendFormat("Stored procedure '{0}' must have parameter '{1}'\nfor 'SP Combo Box' control of Sequence to use it successfully.\n",
					command.CommandText, "@fieldValue");
			}

			// This executes the procedure to read its result columns, which changes the command's
			// connection and parameter values as described on GetSchemaTable.
			DataTable schemaTable = GetSchemaTable(command);
			// When execution failed, schemaTable is null and the fldId check is skipped, so the
			// result can be empty without the column having been checked.
			if (schemaTable != null)
			{
				// Each schema row describes one result column; the filter finds the row whose
				// ColumnName is fldId.
				DataRow[] rows = schemaTable.Select(string.Format("ColumnName = '{0}'", "fldId"));

				if (rows == null || rows.Length == 0)
				{
					errorMessage.AppendFormat("Stored procedure '{0}' must return a column named '{1}'\nfor 'SP Combo Box' control of Sequence to use it successfully.\n",
						command.CommandText, "fldId");
				}
			}

			return errorMessage.ToString();
		}

		internal static DataTable GetSchemaTable(SqlCommand command)
		{
			SqlDataReader dr = null;
			SqlConnection sqlconn = new SqlConnection(Util.GetConnectionString());
			DataTable schemaTable = null;

			try
			{
				sqlconn.Open();
				command.Connection = sqlconn;
				
				foreach (SqlParameter parameter in command.Parameters)
				{
					if (parameter.ParameterName == "@pageSize" || parameter.ParameterName == "@pageNum")
					{
						parameter.Value = 1;
					}
					else
					{
						parameter.Value = DBNull.Value;
					}
				}

				// SingleRow tells the provider that at most one row is wanted; only the schema is
				// used.
				dr = command.ExecuteReader(CommandBehavior.SingleRow);
				schemaTable = dr.GetSchemaTable();
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/CommandBuilder.cs", "GetSchemaTable");
			}
			finally
			{
				if (dr != null)
				{
					dr.Close();
				}
				// Closing here also leaves command.Connection closed for the caller.
				if (sqlconn.State != ConnectionState.Closed)
				{
					sqlconn.Close();
				}
			}

			return schemaTable;
		}
	}

}
