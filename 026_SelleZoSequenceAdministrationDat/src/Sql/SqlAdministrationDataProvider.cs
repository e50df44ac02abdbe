/*
 * Implements the SQL Server side of the administration data layer: almost every public method
 * turns its arguments into parameters of one stored procedure or text query and returns a reader,
 * data set, scalar or nothing. Most calls go through the inherited Provider, while the
 * form-generator methods build their own SqlDataProvider from a connection string they are given.
 * The Active Directory part spans several steps: UpdateActiveDirectoryProperties stores the
 * requested property list, turns the added and removed properties the database reports into
 * guarded ALTER TABLE scripts, then drops and recreates merge procedures from embedded SQL
 * templates filled with column lists built from the same properties. GetTableRows rewrites its
 * search criteria before choosing a procedure, keyed on the table-id fields.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data.Sql;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Data.SqlClient;
using SelleZo.Sequence.Administration.Data.ActiveDirectory;
using System.IO;
using System.Reflection;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Administration.ActiveDirectory;

namespace SelleZo.Sequence.Administration.Data.Sql
{
	/// <summary>
	/// A reader returned with CommandBehavior.CloseConnection closes its connection when the caller
	/// closes or disposes it, so every such reader handed out here must be closed to release its
	/// connection.
	/// </summary>
	internal sealed class SqlAdministrationDataProvider : AdministrationDataProvider
    {
		#region Scripts

		/// <summary>
		/// IF guard placed in front of the single ALTER TABLE statement appended right after it:
		/// {0} is "NOT " before an add or empty before a drop, {1} is the column name already
		/// escaped for a string literal, and {2} is the table name, matched through sys.tables by
		/// name alone.
		/// </summary>
		private const string CheckColumnExistence = @"
IF {0}EXISTS
(
	SELECT	sys.columns.[object_id]
	FROM	sys.columns
			INNER JOIN
			sys.tables
			ON sys.columns.[object_id] = sys.tables.[object_id]
	WHERE	sys.columns.[name] = '{1}'
				AND sys.tables.[name] = '{2}'
)
    ";

		/// <summary>
		/// Each drop script runs just before its merge procedure is recreated; the OBJECT_ID test
		/// with type 'P' makes it do nothing when the procedure does not exist yet.
		/// </summary>
		private const string DropMergeEmployees = @"
IF OBJECT_ID(N'[dbo].[spADSS_MergeEmployees]', 'P') IS NOT NULL
	DROP PROCEDURE [dbo].[spADSS_MergeEmployees]";

		private const string DropFindConflictsBeforeMerging = @"
IF OBJECT_ID(N'[dbo].[spADSS_FindConflictsBeforeMerging]', 'P') IS NOT NULL
	DROP PROCEDURE [dbo].[spADSS_FindConflictsBeforeMerging]";

		private const string DropMergeOrganizations = @"
IF OBJECT_ID(N'[dbo].[spADSS_MergeOrganizations]', 'P') IS NOT NULL
	DROP PROCEDURE [dbo].[spADSS_MergeOrganizations]";

		private const string DropMergeGroups = @"
IF OBJECT_ID(N'[dbo].[spADSS_MergeGroups]', 'P') IS NOT NULL
	DROP PROCEDURE [dbo].[spADSS_MergeGroups]";

		/// <summary>
		/// Passed as the fourth template argument of the employee merge procedure only when
		/// thumbnailPhoto is among the requested user properties. The source keeps AD users with a
		/// file name whose objectGuid matches an employee flagged fldIsFromAD; matched image rows
		/// are overwritten and stamped with SYSUTCDATETIME(), unmatched ones are inserted, and
		/// every view row without a source row is deleted. The MERGE needs its closing semicolon,
		/// and the trailing GOTO only compiles where the surrounding template defines an ERROR
		/// label.
		/// </summary>
		private const string EmployeeImageScript = @"
    MERGE [dbo].[vwADSS_EmployeeImages] AS [tblEmployeeImages]
	USING (
			SELECT	[fldEmployeeId], [fldFileName], [fldContentType], [fldContentLength], [fldContent]
			FROM	(
						SELECT	[objectGuid], [fldFileName], [fldContentType], [fldContentLength], [fldContent]
						FROM	[tblADUsers]
						WHERE	[fldFileName] IS NOT NULL
					) [Pictures]
					INNER JOIN
					(
						SELECT	[fldEmployeeId], [objectGuid]
						FROM	[tblEmployees]
						WHERE	[tblEmployees].[fldIsFromAD] = 1
					) [Employees]
					ON [Pictures].[objectGuid] = [Employees].[objectGuid]
		  ) AS [tblADEmployeeImages] ([fldEmployeeId], [fldFileName], [fldContentType], [fldContentLength], [fldContent])
	ON [tblEmployeeImages].[fldEmployeeId] = [tblADEmployeeImages].[fldEmployeeId]
	WHEN NOT MATCHED BY TARGET THEN
		INSERT	([fldEmployeeId], [fldFileName], [fldContentType], [fldContentLength], [fldContent])
		VALUES	([tblADEmployeeImages].[fldEmployeeId], [tblADEmployeeImages].[fldFileName], [tblADEmployeeImages].[fldContentType], [tblADEmployeeImages].[fldContentLength], [tblADEmployeeImages].[fldContent])
	WHEN MATCHED THEN
		UPDATE
		SET		[tblEmployeeImages].[fldEmployeeId] = [tblADEmployeeImages].[fldEmployeeId],
				[tblEmployeeImages].[fldFileName] = [tblADEmployeeImages].[fldFileName],
				[tblEmployeeImages].[fldContentType] = [tblADEmployeeImages].[fldContentType],
				[tblEmployeeImages].[fldContentLength] = [tblADEmployeeImages].[fldContentLength],
				[tblEmployeeImages].[fldContent] = [tblADEmployeeImages].[fldContent],
				[tblEmployeeImages].[fldUpdatedAt] = SYSUTCDATETIME()
	WHEN NOT MATCHED BY SOURCE THEN
		DELETE;

	IF @@ERROR <> 0 GOTO ERROR
";

		#endregion

		/// <summary>
		/// This id and the four below are compared with tableId in GetTableRows; each is paired
		/// there with one search-column prefix, and only tblDevelopersId and tblIndicatorLevelsId
		/// also choose a dedicated procedure at the end.
		/// </summary>
		private Guid viewCatLevelId = new Guid("CF58AB95-658C-4294-8E0B-2E32DBEF03C9");

		private Guid viewUserValidationExpressionsId = new Guid("B9517231-8D4F-478C-BF5D-9F3CB64EB4A7");

		private Guid tblCalendarsId = new Guid("79792E57-6205-4617-9C92-3807122765EA");

		private Guid tblIndicatorLevelsId = new Guid("EAD7671A-D4B4-4DD4-9C5D-D4029E1BCC3C");

		private Guid tblDevelopersId = new Guid("DE70BDE2-BF6B-4D01-8858-7D6387FFC3D8");

        // Methods

        public override MoveResult MoveCategory(Guid categoryId, Guid newParentId)
        {
			// Stays Failure when the procedure raises a SqlException, which is swallowed; other
			// exception types still reach the caller. On success the value is the procedure's
			// integer return code read as a MoveResult.
			var result = MoveResult.Failure;
			try
			{
				var command = this.Provider.CreateCommandByCommandType(
					System.Data.CommandType.StoredProcedure, "spAdmin_MoveCategory"
				);
				this.Provider.AddInParameter(command, "@categoryId", DbType.Guid, categoryId);
				this.Provider.AddInParameter(command, "@newParentId", DbType.Guid, newParentId);
				// A return-value parameter is only filled after the command has run; its name
				// RETURN_VALUE is the key used to read the code back.
				this.Provider.AddParameter(command, "RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, (string)null, DataRowVersion.Default, null);

				this.Provider.ExecuteNonQuery(command);

				result = this.Provider.GetValue<MoveResult>(command.Parameters["RETURN_VALUE"]);
			}
			catch (SqlException)
			{
				return result;
			}

			return result;
        }

        public override MoveResult MoveWorkflowSpaceToCategory(Guid workflowSpaceId, Guid oldCategoryId, Guid newCategoryId)
        {
            // Same return-code protocol as MoveCategory but with no catch, so a SqlException
            // reaches the caller instead of becoming MoveResult.Failure.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_MoveWorkflowSpaceToCategory");
            this.Provider.AddInParameter(command, "@workflowSpaceId", DbType.Guid, workflowSpaceId);
            this.Provider.AddInParameter(command, "@oldCategoryId", DbType.Guid, oldCategoryId);
            this.Provider.AddInParameter(command, "@newCategoryId", DbType.Guid, newCategoryId);
            this.Provider.AddParameter(command, "RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, (string)null, DataRowVersion.Default, null);
            this.Provider.ExecuteNonQuery(command);

            return (this.Provider.GetValue<MoveResult>(command.Parameters["RETURN_VALUE"]));
        }
        public override IDataReader GetFormatDate()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_getDateFormats");

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetStartPage(string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_getStartPages");
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override string GetLanguageName(string language)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetLanguageName");
            this.Provider.AddInParameter(command, "@cultureLng", DbType.String, language);

            // ToString turns the scalar into text; a DBNull result becomes an empty string.
            return this.Provider.ExecuteScalar(command).ToString();
        }

        public override IDataReader GetDataForFilteredCombo(string filterValue, string filterColumn, int colOrder, string tableName, int pageSize, int pageNum, string searchValue)
        {
            // Paging and filtering happen inside the procedure; pageSize and pageNum are passed
            // through untouched, so whether pages count from zero or one is up to
            // GetDataForFilteredCombo.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "GetDataForFilteredCombo");
            this.Provider.AddInParameter(command, "@FilterValue", DbType.String, filterValue);
            this.Provider.AddInParameter(command, "@FilteredColumn", DbType.String, filterColumn);
            this.Provider.AddInParameter(command, "@ColOrder", DbType.Int32, colOrder);
            this.Provider.AddInParameter(command, "@TableName", DbType.String, tableName);
            this.Provider.AddInParameter(command, "@PageSize", DbType.Int32, pageSize);
            this.Provider.AddInParameter(command, "@PageNum", DbType.Int32, pageNum);
            this.Provider.AddInParameter(command, "@searchValue", DbType.String, searchValue);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

		public override IDataReader GetDataForCombo(int pageSize, int pageNum, string tableName, string columnName, string columnValue, string searchValue, int empId, int IactId)
        {
			var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "GetDataForCombo");
			this.Provider.AddInParameter(command, "@PageSize", DbType.Int32, pageSize);
			this.Provider.AddInParameter(command, "@PageNum", DbType.Int32, pageNum);
			this.Provider.AddInParameter(command, "@TableName", DbType.String, tableName);
			this.Provider.AddInParameter(command, "@ColumnName", DbType.String, columnName);
			this.Provider.AddInParameter(command, "@ColumnValue", DbType.String, columnValue);
			this.Provider.AddInParameter(command, "@SearchValue", DbType.String, searchValue);
			this.Provider.AddInParameter(command, "@EmpId", DbType.Int32, empId);
			// The int argument is bound as Int64; widening an int to a long loses nothing.
			this.Provider.AddInParameter(command, "@IActId", DbType.Int64, IactId);
			return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);            
        }

        public override IDataReader GetAdvancedComboData(string tableName, string textFieldName, string valueFieldName, string searchValue, int numberOfResults)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetDataForAdvancedCombo");
            this.Provider.AddInParameter(command, "@TableViewName", DbType.String, 255, tableName);
            this.Provider.AddInParameter(command, "@TextColumn", DbType.String, 255, textFieldName);
            this.Provider.AddInParameter(command, "@ValueColumn", DbType.String, 255, valueFieldName);
            this.Provider.AddInParameter(command, "@NumberOfResults", DbType.Int32, 4, numberOfResults);
            this.Provider.AddInParameter(command, "@SearchText", DbType.String, searchValue);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// This and the table-metadata lookups below are thin wrappers: each binds the table name
        /// with a declared size of 255 and returns the procedure's rows as they come.
        /// </summary>
        public override IDataReader GetTableDefinition(string tableName)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetSelectedTable");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 255, tableName);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetUserTables(string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetUserTable");
            this.Provider.AddInParameter(command, "@culture", DbType.String, 255, culture);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetGeneralTables(string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetGeneralTables");
            this.Provider.AddInParameter(command, "@culture", DbType.String, 255, culture);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetExternalTables()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetExternalTables");

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }
        public override IDataReader GetTableSyscolumns(string tableName)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableSyscolumns");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 255, tableName);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetTableFields(string tableName)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableFields");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 255, tableName);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// The culture-aware overloads differ only in how the table is identified, by name here and
        /// by Guid below, and each calls its own procedure, so changing one lookup leaves the
        /// others as they are.
        /// </summary>
        public override IDataReader GetTableFields(string tableName, string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableFieldsByTableName");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 255, tableName);
            this.Provider.AddInParameter(command, "@culture", DbType.String, 10, culture);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetTableFields(Guid tableId, string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableFieldsByTableId");
            this.Provider.AddInParameter(command, "@tableId", DbType.Guid, tableId);
            this.Provider.AddInParameter(command, "@culture", DbType.String, 10, culture);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetTableSearchableFields(string tableName)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableSearchableFields");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 255, tableName);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Searchable-field lookups follow the same three-way split as GetTableFields: name only,
        /// name with culture, id with culture, each backed by a separate procedure.
        /// </summary>
        public override IDataReader GetTableSearchableFields(string tableName, string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableSearchableFieldsByTableName");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 255, tableName);
            this.Provider.AddInParameter(command, "@culture", DbType.String, 10, culture);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetTableSearchableFields(Guid tableId, string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableSearchableFieldsByTableId");
            this.Provider.AddInParameter(command, "@tableId", DbType.Guid, tableId);
            this.Provider.AddInParameter(command, "@culture", DbType.String, 10, culture);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override string UpdateTableFields(string tableName, string tableAlias, string fieldsList, Guid tableId, string culture)
        {
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_CreateUpdateUTC");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 150, tableName);
            this.Provider.AddInParameter(command, "@items", DbType.String, fieldsList);
            this.Provider.AddInParameter(command, "@culture", DbType.String, 10, culture);
            this.Provider.AddInParameter(command, "@tableGuid", DbType.Guid, tableId);
            this.Provider.AddInParameter(command, "@tableAlias", DbType.String, 255, tableAlias);

            return (string)Provider.ExecuteScalar(command);
        }

        public override string RemoveTableFields(string tableName, string fieldName)
        {
            // Same scalar-as-string contract as UpdateTableFields.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_DeleteColumn");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, 150, tableName);
            this.Provider.AddInParameter(command, "@fieldToRemove", DbType.String, fieldName);

            return (string)this.Provider.ExecuteScalar(command);
        }

        public override IDataReader GetStoredProcedures()
        {
            // Sent as Text although it names a procedure; when a batch consists of just a
            // procedure name, SQL Server runs it as an EXEC. GetFunctions and GetOrganizationRoles
            // rely on the same behaviour.
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "sp_stored_procedures");

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetFunctions()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "spAdmin_GetFunctions");

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetOrganizationRoles()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "spAdmin_GetOrganizationRoles");

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override DbParameterCollection GetSpParameters(string spName, out string xmlParameters)
        {
            // Returned as it stands when spName is null or empty, because the derivation and XML
            // steps below only run for a non-empty name.
            xmlParameters = @"<Parameters></Parameters>";
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, spName);
            // The connection must be open here because DeriveParameters asks the server for the
            // procedure's parameter metadata over the command's connection.
            using (DbConnection connection = Provider.GetNewOpenConnection())
            {
                command.Connection = connection;
                if (spName != null && spName != string.Empty)
                {
                    SqlCommand cmd = command as SqlCommand;
                    if (cmd != null)
                    {
                        // Only a SqlCommand can be derived. The derived collection includes a
                        // return-value parameter, which is removed next so that the XML and the
                        // returned collection list only the procedure's own parameters.
                        SqlCommandBuilder.DeriveParameters(cmd);
                    }

                    // The connection is not needed after derivation; the using block disposes it
                    // again on exit.
                    command.Connection.Close();
                    command.Parameters.RemoveAt("@RETURN_VALUE");

                    foreach (DbParameter param in command.Parameters)
                    {
                        // DBNull.Value rather than null lets the collection be executed with unset
                        // parameters sent as SQL NULL instead of being treated as not supplied.
                        if (param.Value == null)
                        {
                            param.Value = DBNull.Value;
                        }
                    }

                    // Each parameter becomes a Parameter element holding Name, Type (the DbType
                    // name in lower case), TypeInt (the numeric DbType value), Size and an empty
                    // Value element; a varchar(50) input named @code, for example, gives Name
                    // @code, Type ansistring and Size 50.
                    StringBuilder builder = new StringBuilder();
                    StringWriter writer = new StringWriter(builder);
                    XmlTextWriter xmlTW = new XmlTextWriter(writer);
                    xmlTW.WriteStartElement("Parameters");

                    foreach (DbParameter param in command.Parameters)
                    {
                        param.ParameterName.ToLower();

                        xmlTW.WriteStartElement("Parameter");

                        xmlTW.WriteStartElement("Name");
                        xmlTW.WriteString(param.ParameterName);
                        xmlTW.WriteEndElement();

                        xmlTW.WriteStartElement("Type");
                        xmlTW.WriteString(param.DbType.ToString().ToLower());
                        xmlTW.WriteEndElement();

                        xmlTW.WriteStartElement("TypeInt");
                        xmlTW.WriteString(((int)param.DbType).ToString());
                        xmlTW.WriteEndElement();

                        xmlTW.WriteStartElement("Size");
                        // -1 is the size derived for max types such as nvarchar(max); it is
                        // replaced by Int32.MaxValue on the parameter itself as well as in the
                        // XML, so the returned collection carries the new size too.
                        if (param.Size == -1)
                        {
                            param.Size = Int32.MaxValue;
                        }
                        xmlTW.WriteString(param.Size.ToString());
                        xmlTW.WriteEndElement();

                        xmlTW.WriteStartElement("Value");
                        xmlTW.WriteEndElement();


                        xmlTW.WriteEndElement();
                    }

                    xmlTW.WriteEndElement();

                    xmlParameters = builder.ToString();

                    if (xmlTW != null && xmlTW.WriteState != WriteState.Closed)
                    {
                        xmlTW.Close();
                    }

                    if (writer != null)
                    {
                        writer.Close();
                    }
                }
            }

            // The parameters still belong to this command; adding one to another SqlCommand's
            // collection throws unless it is removed from this one first.
            return command.Parameters;
        }

        public override IDataReader GetComboFilter(string tableName, string fieldName, string sourceCombo, string sourceFldName, string fldValue, string dataTextField, string dataValueField)
        {
            // All seven arguments are bound as strings without sizes and go to spRT_GetComboFilter
            // exactly as they arrive.
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_GetComboFilter");
            this.Provider.AddInParameter(command, "@TableName", DbType.String, tableName);
            this.Provider.AddInParameter(command, "@FieldName", DbType.String, fieldName);
            this.Provider.AddInParameter(command, "@SourceCombo", DbType.String, sourceCombo);
            this.Provider.AddInParameter(command, "@SourceFldName", DbType.String, sourceFldName);
            this.Provider.AddInParameter(command, "@fldValue", DbType.String, fldValue);
            this.Provider.AddInParameter(command, "@dataTextField", DbType.String, dataTextField);
            this.Provider.AddInParameter(command, "@dataValueField", DbType.String, dataValueField);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// The three arrays are filled in place: each is sent as an XML id list and then receives
        /// texts from its own result set, in the order texts, buttons, messages. A null array is
        /// sent as an empty string and stays null.
        /// </summary>
        public override void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages, string culture, string pageName)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetPageTexts");
            string textIds = string.Empty;
            string buttonIds = string.Empty;
            string messageIds = string.Empty;
            if (texts != null)
            {
                textIds = BuildXmlString("systemText", texts);
            }
            if (buttons != null)
            {
                buttonIds = BuildXmlString("systemButtons", buttons);
            }
            if (messages != null)
            {
                messageIds = BuildXmlString("systemMessage", messages);
            }
            this.Provider.AddInParameter(command, "@textIds", DbType.String, textIds);
            this.Provider.AddInParameter(command, "@buttonIds", DbType.String, buttonIds);
            this.Provider.AddInParameter(command, "@messageIds", DbType.String, messageIds);
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);

            var reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
            // FillArrayTexts closes the reader, and with it the connection, whether or not reading
            // succeeds.
            FillArrayTexts(reader, texts, buttons, messages);
        }

        public override string[] GetGlobalSystemText(string[] texts, string culture, string pageName, string xmlText)
        {
            // Unlike GetGlobalPageTexts, the caller supplies the id list as ready-made XML, and
            // texts only receives the results: rows beyond its length are ignored, and entries
            // after the last row keep their previous values. The same array instance is returned.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetSystemTextXml");
            this.Provider.AddInParameter(command, "@textIds", DbType.Xml, xmlText);
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);

            using (var reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                int count = 0;
                while (reader.Read() && count < texts.Length)
                {
                    texts[count++] = reader[0].ToString();
                }
            }
            return texts;
        }

        /// <summary>
        /// Wraps each value in an id element under the given root. For example, root systemText
        /// with values 12 and 15 gives
        /// &lt;systemText&gt;&lt;id&gt;12&lt;/id&gt;&lt;id&gt;15&lt;/id&gt;&lt;/systemText&gt;, and
        /// an empty array gives &lt;systemText&gt;&lt;/systemText&gt;.
        /// </summary>
        private static string BuildXmlString(string xmlRootName, string[] values)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<{0}>", xmlRootName);
            for (int i = 0; i < values.Length; i++)
            {
                builder.AppendFormat("<id>{0}</id>", values[i]);
            }
            builder.AppendFormat("</{0}>", xmlRootName);

            return builder.ToString();
        }

        /// <summary>
        /// Reads up to three result sets by position, so the procedure must return them in the
        /// order texts, buttons, messages. For a null array the loop stops before reading, but
        /// NextResult still advances, so the following array still lines up with its own set.
        /// Exceptions are logged under FillPageText and not rethrown, which leaves any unfilled
        /// entries as they were.
        /// </summary>
        private void FillArrayTexts(IDataReader reader, string[] texts, string[] buttons, string[] messages)
        {
            try
            {
                int counter = 0;
                while (texts != null && reader.Read() && counter < texts.Length)
                {
                    texts[counter++] = reader[0].ToString();
                }
                counter = 0;
                reader.NextResult();
                while (buttons != null && reader.Read() && counter < buttons.Length)
                {
                    buttons[counter++] = reader[0].ToString();
                }
                counter = 0;
                reader.NextResult();
                while (messages != null && reader.Read() && counter < messages.Length)
                {
                    messages[counter++] = reader[0].ToString();
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("FillPageText", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }


        public override IDataReader GetEmployeeTitles()
        {
            // ORDER BY 2 sorts by the second selected column, fldTitleDesc.
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "SELECT fldID,fldTitleDesc FROM tblEmployeeTitle ORDER BY 2");

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetCalendars()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "SELECT	fldGuid, fldName\n" +
                                        "FROM	tblCalendars ORDER BY fldName");

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetLabels(int prmGroupId, string prmEmpLng)
        {
            // Group id and culture are bound as parameters; rows come back in fldOrder order, with
            // the alias first and the field name second.
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "SELECT fldFieldAlias,fldFieldName FROM tblSystemTitles WHERE fldGroupID = @GroupId AND fldCulture = @culture ORDER BY fldOrder");
            this.Provider.AddInParameter(command, "@GroupId", DbType.Int32, prmGroupId);
            this.Provider.AddInParameter(command, "@culture", DbType.String, prmEmpLng);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override string IsGlobalAdmin(int userId)
        {
            // The WHERE clause already requires fldGlobalAdmin = 1, so there are only two
            // outcomes: that value as text for a global admin, and an empty string otherwise,
            // because Convert.ToString turns null or DBNull into an empty string.
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "SELECT TOP 1 fldGlobalAdmin FROM tblEmployees WHERE fldEmployeeId = @userId AND fldGlobalAdmin = 1");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);

            return Convert.ToString(this.Provider.ExecuteScalar(command));
        }

        public override IDataReader GetEmployeeData(int userId)
        {
            // The LEFT JOIN keeps the employee row when no preferences row exists, in which case
            // fldStartPageId is NULL.
            var command = this.Provider.CreateCommandByCommandType(CommandType.Text, "SELECT tblEmployees.* ,dbo.tblEmployeePreferences.fldStartPageId FROM tblEmployees LEFT JOIN dbo.tblEmployeePreferences ON dbo.tblEmployees.fldEmployeeId = dbo.tblEmployeePreferences.fldEmployeeId WHERE dbo.tblEmployees.fldEmployeeId = @userId");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetWorkflowTables(Guid workflowSpaceId, IEnumerable<string> tableNames, int userId, string culture, bool isGlobalAdmin)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetWorkflowTables");

            // The names are joined with commas and the trailing comma is cut: A and B give "A,B,"
            // and then "A,B", while no names give an empty string.
            var strTables = new StringBuilder();

            foreach (string tableName in tableNames)
            {
                strTables.AppendFormat("{0},", tableName);
            }

            if (strTables.Length > 0)
            {
                strTables.Remove(strTables.Length - 1, 1);
            }
            this.Provider.AddInParameter(command, "@workflowSpaceId", DbType.Guid, workflowSpaceId);
            this.Provider.AddInParameter(command, "@tableNames", DbType.String, strTables.ToString());
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);
            this.Provider.AddInParameter(command, "@isGlobalAdmin", DbType.Boolean, isGlobalAdmin);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetCategorySubTree(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly)
        {
            // Unpaged variant with a readOnly flag; the overload below calls
            // spAdmin_GetCategoryChildren with startIndex, count and filter instead and takes no
            // readOnly flag.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_CatAndWFNuggets");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@parent", DbType.Guid, parentId);
            this.Provider.AddInParameter(command, "@isAdmin", DbType.Boolean, isAdministrator);
            this.Provider.AddInParameter(command, "@isDeveloper", DbType.Boolean, isDeveloper);
            this.Provider.AddInParameter(command, "@readOnly", DbType.Boolean, readOnly);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }
        public override IDataReader GetCategorySubTree(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetCategoryChildren");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@parent", DbType.Guid, parentId);
            this.Provider.AddInParameter(command, "@isAdmin", DbType.Boolean, isAdministrator);
            this.Provider.AddInParameter(command, "@isDeveloper", DbType.Boolean, isDeveloper);
            this.Provider.AddInParameter(command, "@startIndex", DbType.Int32, startIndex);
            this.Provider.AddInParameter(command, "@count", DbType.Int32, count);
            this.Provider.AddInParameter(command, "@filter", DbType.String, filter);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetAllWorkflows(int userId, bool isAdministrator, bool isDeveloper)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetAllWorkflows");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@isAdmin", DbType.Boolean, isAdministrator);
            this.Provider.AddInParameter(command, "@isDeveloper", DbType.Boolean, isDeveloper);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetAllWorkflowsDashboard(int userId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter)
        {
            // Paged counterpart of GetAllWorkflows: the same user and role flags plus startIndex,
            // count and filter, sent to a separate dashboard procedure.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetAllWorkflowsDashboard");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@isAdmin", DbType.Boolean, isAdministrator);
            this.Provider.AddInParameter(command, "@isDeveloper", DbType.Boolean, isDeveloper);
            this.Provider.AddInParameter(command, "@startIndex", DbType.Int32, startIndex);
            this.Provider.AddInParameter(command, "@count", DbType.Int32, count);
            this.Provider.AddInParameter(command, "@filter", DbType.String, filter);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader CheckAccessCategoriesAndWorkflows(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly)
        {
            // Takes the same arguments as the unpaged GetCategorySubTree but calls a different
            // procedure, so the access check and the tree listing can change independently.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_CheckAccessCategoriesAndWorkflows");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@parent", DbType.Guid, parentId);
            this.Provider.AddInParameter(command, "@isAdmin", DbType.Boolean, isAdministrator);
            this.Provider.AddInParameter(command, "@isDeveloper", DbType.Boolean, isDeveloper);
            this.Provider.AddInParameter(command, "@readOnly", DbType.Boolean, readOnly);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        #region Categories

        public override IDataReader GetCategory(Guid id)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetCategory");
            this.Provider.AddInParameter(command, "@Id", DbType.Guid, id);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override void AddCategory(Guid id, string name, string description, Guid parentId, byte levelId)
        {
            // The caller supplies the new category's id, so no key has to be read back; levelId is
            // bound as a single byte.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_AddCategory");
            this.Provider.AddInParameter(command, "@id", DbType.Guid, id);
            this.Provider.AddInParameter(command, "@name", DbType.String, name);
            this.Provider.AddInParameter(command, "@description", DbType.String, description);
            this.Provider.AddInParameter(command, "@parentId", DbType.Guid, parentId);
            this.Provider.AddInParameter(command, "@levelId", DbType.Byte, levelId);

            Provider.ExecuteNonQuery(command);
        }

        public override Guid UpdateCategory(Guid id, string name)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_UpdateCategory");
            this.Provider.AddInParameter(command, "@id", DbType.Guid, id);
            this.Provider.AddInParameter(command, "@name", DbType.String, name);
            object result = this.Provider.ExecuteScalar(command);

            // A DBNull scalar maps to Guid.Empty; any other value must be a boxed Guid for the
            // unboxing cast to succeed.
            if (!DBNull.Value.Equals(result))
            {
                return (Guid)result;
            }
            else
            {
                return Guid.Empty;
            }
        }

        public override void DeleteCategory(Guid id)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_DeleteCategory");
            this.Provider.AddInParameter(command, "@Id", DbType.Guid, id);

            Provider.ExecuteNonQuery(command);
        }

        public override void AddWorkflowSpaceToCategory(Guid workflowSpaceId, Guid categoryId)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_AddWorkflowSpaceToCategory");
            this.Provider.AddInParameter(command, "@workflowSpaceId", DbType.Guid, workflowSpaceId);
            this.Provider.AddInParameter(command, "@categoryId", DbType.Guid, categoryId);

            Provider.ExecuteNonQuery(command);
        }

        public override void DeleteWorkflowSpaceFromCategory(Guid workflowSpaceId, Guid categoryId)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_DeleteWorkflowSpaceFromCategory");
            this.Provider.AddInParameter(command, "@workflowSpaceId", DbType.Guid, workflowSpaceId);
            this.Provider.AddInParameter(command, "@categoryId", DbType.Guid, categoryId);

            Provider.ExecuteNonQuery(command);
        }
        #endregion Categories

        #region Solutions

        public override IDataReader GetSolutions(int startIndex, int count, string filter)
        {
            // startIndex, count and filter are passed straight to the procedure, which does the
            // paging and filtering.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetSolutions");
            this.Provider.AddInParameter(command, "@startIndex", DbType.Int32, startIndex);
            this.Provider.AddInParameter(command, "@count", DbType.Int32, count);
            this.Provider.AddInParameter(command, "@filter", DbType.String, filter);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }
        #endregion Solutions

        #region Aggregate statistics
        public override IDataReader GetAggregateFunctions()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTreeAggregateFunctionsList");

            return this.Provider.ExecuteReader(command);
        }

        public override void ValidateStatisticExpression(Guid workflowId, string expression)
        {
            // Validation runs the statistics procedure in test mode with an empty statistics name.
            // Nothing is returned, so a bad expression only shows up as the exception
            // ExecuteNonQuery raises. Size -1 declares the expression as a max-length string.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_CalculateStatistics");
            this.Provider.AddInParameter(command, "@workflowId", DbType.Guid, workflowId);
            this.Provider.AddInParameter(command, "@expression", DbType.String, -1, expression);
            this.Provider.AddInParameter(command, "@statisticsName", DbType.String, string.Empty);
            this.Provider.AddInParameter(command, "@isTest", DbType.Boolean, true);

            this.Provider.ExecuteNonQuery(command);
        }


        #endregion

        #region Developer

        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <param name="tableId">The table id.</param>
        /// <param name="culture">The culture.</param>
        public override string[] GetTableName(Guid tableId, string culture)
        {
            // Returns the table name and then the alias; both entries stay null when the procedure
            // yields no row, and only the first row is read.
            var result = new string[2];
            IDataReader reader = null;
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetTableNameByTableId");
            this.Provider.AddInParameter(command, "@tableId", DbType.Guid, tableId);
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);
            try
            {
                reader = this.Provider.ExecuteReader(command);

                if (reader.Read())
                {
                    result[0] = reader["fldTableName"].ToString();
                    result[1] = reader["fldTableAlias"].ToString();
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }


            return result;
        }


        public override string[] GetTableName(string tableName, string culture, ref Guid tableId)
        {
			// Same lookup by name; tableId is overwritten only when a row is found, so the
			// caller's value survives a miss.
			var result = new string[2];
            IDataReader reader = null;
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetTableNameByTableName");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, tableName);
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);
            try
            {
                reader = this.Provider.ExecuteReader(command);

                if (reader.Read())
                {
                    result[0] = reader["fldTableName"].ToString();
                    result[1] = reader["fldTableAlias"].ToString();
                    tableId = reader.Get<Guid>("fldGuid");
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }


            return result;
        }


        /// <summary>
        /// Gets the rows from a table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="dateFormat">The date format.</param>
        public override DataSet GetTableRows(string tableName, string culture, string searchCriteria, string dateFormat, string keyField)
        {
            // Generic path, also used by the id-based overload for most tables; when it comes from
            // there, searchCriteria has already had one layer of SQL quoting removed.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetTableRows");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, tableName);
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);
            this.Provider.AddInParameter(command, "@searchCriteria", DbType.String, searchCriteria);
            this.Provider.AddInParameter(command, "@formatDate", DbType.String, dateFormat);
            this.Provider.AddInParameter(command, "@keyField", DbType.String, keyField);
            return this.Provider.ExecuteDataSet(command);
        }

        public override DataSet GetTableRows(Guid tableId, string tableName, string culture, string searchCriteria, string dateFormat, string keyField)
        {
            string commandText = null;

            // For fldCatDecription in [viewCatLevel]
            if (searchCriteria != "''")
            {
                string[] splitExp = searchCriteria.Split('%');
                if (tableId == viewCatLevelId && splitExp[0].Equals(" '[fldlangCode] like N''"))
                {
                    searchCriteria = splitExp[1];
                    commandText = "spDev_GetTableRows_ViewCatLevel";
                }

                // For fldExpRegExp in [viewUserValidationExpressions]
                if (tableId == viewUserValidationExpressionsId && splitExp[0].Equals(" '[fldLanguage] like N''"))
                {
                    searchCriteria = splitExp[1];
                    commandText = "spDev_GetTableRows_ViewUserValidationExpressions";
                }

                // for fldDescription in [tblCalendars]
                if (tableId == tblCalendarsId && splitExp[0].Equals(" '[fldHolidaySetId] like N''"))
                {
                    searchCriteria = splitExp[1];
                    commandText = "spDev_GetTableRows_tblCalendars";
                }

                // for fldDescription in [tblIndicatorLevels]
                if (tableId == tblIndicatorLevelsId && splitExp[0].Equals(" '[fldIndicatorId] like N''"))
                {
                    searchCriteria = splitExp[1];
                    commandText = "spDev_GetTableRows_tblIndicatorLevels";
                }

                if (tableId == tblDevelopersId && splitExp[0].Equals(" '[fldDev] like N''"))
                {
                    searchCriteria = splitExp[1];
                }
            }

            // Removes one layer of SQL string quoting: trim, drop all leading quotes, drop one
            // trailing quote, then undouble quotes. For example " '[fldName] like N''%ab%'''"
            // becomes "[fldName] like N'%ab%'", and "''" becomes empty. A criteria already cut
            // down by a recognised prefix, such as "ab", passes through unchanged.
            searchCriteria = searchCriteria.Trim();
            searchCriteria = searchCriteria.TrimStart('\'');
            if (searchCriteria.Length > 0)
            {
                if (searchCriteria.EndsWith("'"))
                {
                    searchCriteria = searchCriteria.Substring(0, searchCriteria.Length - 1);
                }
                searchCriteria = searchCriteria.Replace("''", "'");
            }

            // Only tblDevelopers and tblIndicatorLevels go to a dedicated procedure, which takes
            // just the criteria; every other id, including the other three recognised ones, is
            // served by the generic overload with table name, culture, date format and key field.
            if (tableId != tblDevelopersId && tableId != tblIndicatorLevelsId)
            {
                return GetTableRows(tableName, culture, searchCriteria, dateFormat, keyField);
            }

            if (tableId == tblDevelopersId)
            {
                commandText = "spDev_GetTableRows_tblDevelopers";
            }
            else
            {
                commandText = "spDev_GetTableRows_tblIndicatorLevels";
            }

            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, commandText);
            this.Provider.AddInParameter(command, "@searchCriteria", DbType.String, searchCriteria);
            return this.Provider.ExecuteDataSet(command);
        }

        public override byte GetColumnType(string tableName, string columnName)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetColumnType");
            this.Provider.AddInParameter(command, "@tableName", DbType.String, tableName);
            this.Provider.AddInParameter(command, "@columnName", DbType.String, columnName);

            // The scalar is unboxed straight to byte, so the procedure must return a tinyint: an
            // int or any other type, or DBNull, makes the cast throw InvalidCastException, and a
            // null scalar throws NullReferenceException.
            return (byte)Provider.ExecuteScalar(command);
        }

        #endregion Developer

        #region Login
        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        public override DataSet GetEmployees(string searchCriteria)
        {
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetAllEmpList");
            this.Provider.AddInParameter(command, "@searchCriteria", DbType.String, searchCriteria);
            // The result comes back as a DataSet, so the search criteria string is the only
            // filter, applied inside spDev_GetAllEmpList.
            return this.Provider.ExecuteDataSet(command);
        }
        #endregion

        #region Menu

        /// <summary>
        /// Gets the menu.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="culture">The culture.</param>
        public override IDataReader GetMenu(int pageNumber, string culture)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_Menus");
            this.Provider.AddInParameter(command, "@pageNum", DbType.String, pageNumber);
            this.Provider.AddInParameter(command, "@culture", DbType.String, culture);

            return this.Provider.ExecuteReader(command);
        }

        #endregion Menu

        #region Form generator stored procedures

        /// <summary>
        /// Builds the command.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="commandText">The command text.</param>
        /// <param name="commandType">Type of the command.</param>
        public override DbCommand BuildCommand(string connectionString, string commandText, System.Data.CommandType commandType)
        {
            // Builds a command whose parameters are derived from the server, against any
            // connection string. The connection is opened first and always closed in finally, so
            // the returned command keeps its parameter definitions but holds a closed connection.
            // A failure to open the connection happens before the try and still reaches the
            // caller.
            DbCommand command = null;
            var provider = new SqlDataProvider(connectionString);
            DbConnection connection = provider.GetNewOpenConnection();

            try
            {
                // An empty or null command text yields a blank SqlCommand instead of an error.
                if (!String.IsNullOrEmpty(commandText))
                {
                    command = provider.CreateCommandByCommandType(commandType, commandText);
                    command.Connection = connection;
                    // DeriveParameters only accepts stored procedures; for CommandType.Text it
                    // throws, and the catch below then returns the command without derived
                    // parameters, so a text query leaves here with an empty collection.
                    SqlCommandBuilder.DeriveParameters((SqlCommand)command);
                    // Removes the derived return-value parameter so only the procedure's declared
                    // parameters remain.
                    command.Parameters.RemoveAt("@return_value");
                }
                else
                {
                    command = new SqlCommand("");
                }
            }
            catch (Exception ex)
            {
                // Any failure after the connection is open is traced and turned into a usable
                // command, either the partly built one or a blank SqlCommand, so a normal return
                // never gives null.
                command = command ?? new SqlCommand("");
                DiagnosticUtility.Host.TraceException(ex.Message, ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            return command;
        }

        public override IDataReader GetUserStoredProcedures()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDev_GetSourceStoredProcedures");

            return this.Provider.ExecuteReader(command);
        }

        public override IEnumerable<string> GetUserStoredProcedures(DbConnectionDefinition connection)
        {
            string connectionString = null;
            IDataReader reader = null;
            var result = new List<string>();
            // The configured default database is used when the definition's name equals
            // DefaultConnectionName ignoring case; any other definition supplies its own
            // connection string.
            if (DbConnectionDefinition.DefaultConnectionName.Equals(connection.Name, StringComparison.OrdinalIgnoreCase))
            {
                connectionString = ConfigUtil.GetDatabase().ConnectionString;
            }
            else
            {
                connectionString = connection.ConnectionString;
            }
            var provider = new SqlDataProvider(connectionString);
            // Lists stored procedures in the dbo schema whose names start with USP, matched under
            // the database's collation, and returns bare names without the schema, sorted by name.
            DbCommand command = provider.CreateCommandByCommandType(CommandType.Text, @"
SELECT  sp.[name]--N'[' + s.[name] + '].[' + sp.[name] + N']' AS [name]
FROM    sys.procedures sp
        INNER JOIN
        sys.schemas s
        ON sp.[schema_id] = s.[schema_id]
WHERE   sp.[type] = N'P' AND sp.[name] LIKE N'USP%'
            AND s.[name] = N'dbo'
ORDER   BY s.[name], sp.[name]");
            try
            {
                reader = provider.ExecuteReader(command, CommandBehavior.CloseConnection);
                while (reader.Read())
                {
                    result.Add(reader.Get<string>("name"));
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return result;
        }

        public override DataTable GetQuerySchema(string connectionString, string query, System.Data.CommandType commandType)
        {
            DataTable result = null;
            var provider = new SqlDataProvider(connectionString);
            DbCommand command = BuildCommand(connectionString, query, commandType);
            // SchemaOnly runs the command only for column metadata and returns no rows, and
            // KeyInfo adds key and base-table details to the schema table; the command and its
            // parameters come from BuildCommand, and no parameter values are set here.
            using (var reader = provider.ExecuteReader(command, CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo | CommandBehavior.CloseConnection))
            {
                result = reader.GetSchemaTable();
            }
            return result;
        }


        #endregion Form generator stored procedures

        #region Admin Tree

        public override bool UserHasPermissionsOnTables(int userId)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_UserHasPermissionsOnTables");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);

            // Convert.ToBoolean gives false for a null scalar and for numeric zero, true for any
            // other number, and passes a bit value through as bool; a DBNull scalar makes it throw
            // InvalidCastException.
            return Convert.ToBoolean(Provider.ExecuteScalar(command));
        }

        public override IDataReader GetTablesAdministartionTree(int userId, Guid parentTableId)
        {
            // parentTableId and userId are passed through unchanged; any permission filtering for
            // the tree happens in the procedure.
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetTablesAdministrationTree");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@parentTableId", DbType.Guid, parentTableId);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetWorkspacesWithTables(int userId)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetWorkflowSpaceWithTables");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        public override IDataReader GetTablesByWorkspace(int userId, Guid workspaceId)
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetTablesByWorkspace");
            this.Provider.AddInParameter(command, "@userId", DbType.Int32, userId);
            this.Provider.AddInParameter(command, "@workspaceId", DbType.Guid, workspaceId);

            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }
        #endregion

        #region Product Information

        /// <summary>
        /// Gets the product information.
        /// </summary>
        public override IDataReader GetProductInformation()
        {
            var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetCompanyParam");
            return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
        }

        #endregion Product Information

		#region Workflow space

		public override IDictionary<string, int> GetOpenInstancesCount(Guid workspaceId)
		{
			var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetCountOfOpenInstances");
			this.Provider.AddInParameter(command, "@workspaceId", DbType.Guid, workspaceId);

			var result = new Dictionary<string, int>();
			using (var reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				while (reader.Read())
				{
					// Dictionary.Add throws ArgumentException if the procedure returns the same
					// name twice, so names must be unique per workspace.
					result.Add(reader.Get<string>("name"), reader.Get<int>("count"));
				}
			}
			return result;
		}

		#endregion Workflow space

		#region Versions

		public override IDataReader GetWorkflowVersionDetails(Guid workflowId)
		{
			var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetWorkflowVersionDetails");
			this.Provider.AddInParameter(command, "@workflowTemplateId", DbType.Guid, workflowId);

			return this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection);
		}

		#endregion Versions

		#region Active Directory

		/// <summary>
		/// Retrieves the current AD properties from the database.
		/// </summary>
		public override IList<ActiveDirectoryPropertyInfo> GetCurrentActiveDirectoryProperties(PropertyType propertyType)
		{
			var result = new List<ActiveDirectoryPropertyInfo>();
			var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_GetADProperties");
			this.Provider.AddInParameter(command, "@classType", DbType.Byte, (byte)propertyType);
			using (var reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				while (reader.Read())
				{
					// Each column is cast directly, so a NULL in any of the five columns makes its
					// cast throw, and fldClassType must be stored in PropertyType's underlying
					// type for the enum unboxing to succeed.
					result.Add(
						new ActiveDirectoryPropertyInfo(
							(string)reader["fldPropName"], 
							(PropertyType)reader["fldClassType"], 
							(bool)reader["fldMultiValued"], 
							(string)reader["fldPropADSyntax"],
							(string)reader["fldPropSQLType"]));
				}
			}
			return result;
		}

		/// <summary>
		/// Updates the AD properties and inserts new columns according to what's specified in parameteres.
		/// </summary>
		public override IList<ActiveDirectoryPropertyInfo> UpdateActiveDirectoryProperties(PropertyType propertyType, IList<ActiveDirectoryPropertyInfo> activeDirectoryProperties)
		{
			// The typed DataTable becomes the table-valued @ADProperties parameter, and
			// table-valued parameters map columns by position, so its column order must match the
			// [dbo].[ADProperties] table type.
			var toInsert = new ActiveDirectoryProperties.tblADPropertiesDataTable();
			var result = new List<ActiveDirectoryPropertyInfo>();
			var sqlScript = new StringBuilder();
			var mergeColumns = new StringBuilder();
			var historyLogColumns = new StringBuilder();
			var mergeExpression = new StringBuilder();
			var dropOldHistoryLogColumns = new StringBuilder();

			// addedColumn records whether the first result set reported any new column;
			// profileImageAdded records whether thumbnailPhoto was requested as a user property.
			bool addedColumn = false;
			bool profileImageAdded = false;

			foreach (var item in activeDirectoryProperties)
			{
				toInsert.AddtblADPropertiesRow(item.PropertyName, (byte)item.PropertyType, item.MultiValued, item.PropertyADSyntax, item.PropertySQLType);
				// Only user properties outside the fixed set givenName, sn, sAMAccountName, mail,
				// thumbnailPhoto and whenChanged contribute to the four column lists; organization
				// properties contribute to none of them.
				if (item.PropertyType == PropertyType.User && item.PropertyName != "givenName" && item.PropertyName != "sn"
					&& item.PropertyName != "sAMAccountName" && item.PropertyName != "mail" && item.PropertyName != "thumbnailPhoto" && item.PropertyName != "whenChanged")
				{
					// Each fragment starts with a comma. For the property department, the lists
					// gain ", [department]", ", deleted.[department]", ",
					// [tblADUsers].[department]" and the assignment [tblEmployees].[department] =
					// [tblADUsers].[department]. Doubling ] keeps a name like a]b inside one
					// bracketed identifier, [a]]b].
					var columnName = item.PropertyName?.Replace("]", "]]");
					mergeColumns.AppendFormat(", [{0}]", columnName);
                    dropOldHistoryLogColumns.AppendFormat(", deleted.[{0}]", columnName);
					historyLogColumns.AppendFormat(", [tblADUsers].[{0}]", columnName);
					mergeExpression.AppendFormat(",\n\t\t\t\t\t\t [tblEmployees].[{0}] = [tblADUsers].[{0}]", columnName);
				}
				if (item.PropertyType == PropertyType.User && item.PropertyName == "thumbnailPhoto")
				{
					profileImageAdded = true;
				}
			}

			var ptype = new SqlParameter("@classType", SqlDbType.TinyInt);
			ptype.Value = (byte)propertyType;

			// SqlDbType.Structured together with TypeName sends the whole DataTable as one
			// table-valued parameter.
			var p = new SqlParameter("@ADProperties", SqlDbType.Structured);
			p.Value = toInsert;
			p.TypeName = "[dbo].[ADProperties]";

			var dbcommand = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spAdmin_UpdateADProperties");
			dbcommand.Parameters.Add(ptype);
			dbcommand.Parameters.Add(p);

			// The procedure's first result set lists properties that need new columns and the
			// optional second lists those whose columns must go; both are read, and their scripts
			// built, before any DDL runs.
			using (var reader = Provider.ExecuteReader(dbcommand, CommandBehavior.CloseConnection))
			{
				while (reader.Read())
				{
					var current = new ActiveDirectoryPropertyInfo(
							(string)reader["fldPropName"],
							(PropertyType)reader["fldClassType"],
							(bool)reader["fldMultiValued"],
							(string)reader["fldPropADSyntax"],
							(string)reader["fldPropSQLType"]);

					// Columns for added properties are placed according to the propertyType
					// argument, while dropped ones below follow each row's own fldClassType.
					if (propertyType == PropertyType.User)
					{
						this.AddColumnToUserTablesScript(current, sqlScript);
					}
					else
					{
						this.AddColumnToOrganizationTablesScript(current, sqlScript);
					}

					addedColumn = true;
				}

                // NextResult returns false when there is no second set, and then no drop scripts
                // are built.
                if (reader.NextResult())
                {
                    while (reader.Read())
                    {
                        var current = new ActiveDirectoryPropertyInfo(
                            (string)reader["fldPropName"],
                            (PropertyType)reader["fldClassType"],
                            (bool)reader["fldMultiValued"],
                            (string)reader["fldPropADSyntax"],
                            (string)reader["fldPropSQLType"]);

                        if (current.PropertyType == PropertyType.User)
                        {
                            this.DropColumnFromUserTablesScript(current, sqlScript);
                        }
                        else
                        {
                            this.DropColumnFromOrganizationTablesScript(current, sqlScript);
                        }
                    }
                }
			}

			// After columns are added, AD-sourced rows get whenChanged 1970-01-01, and for users
			// every tblADFilters row gets fldLastSyncTime 1970-01-01, since that UPDATE has no
			// WHERE clause.
			if (addedColumn)
			{
				if (propertyType == PropertyType.User)
				{
					sqlScript.Append("\nUPDATE\t[dbo].[tblEmployees]\n");
					sqlScript.Append("SET\t\twhenChanged = '1970-01-01 00:00:00'\n");
					sqlScript.Append("WHERE\tfldIsFromAD = 1;\n");
					sqlScript.Append("\nUPDATE\t[dbo].[tblADFilters]\n");
					sqlScript.Append("SET\t\tfldLastSyncTime = '1970-01-01 00:00:00'\n");
				}
				else
				{
					sqlScript.Append("\nUPDATE\t[dbo].[tblOrganization]\n");
					sqlScript.Append("SET\t\twhenChanged = '1970-01-01 00:00:00'\n");
					sqlScript.Append("WHERE\tfldIsFromAD = 1");
				}
			}

			// All generated statements run as one text batch in the order they were appended:
			// adds, then drops, then the timestamp updates. Nothing runs when the script is empty.
			string script = sqlScript.ToString();
			if (script.Length > 0)
			{
                dbcommand = Provider.CreateCommandByCommandType(CommandType.Text, script);
                this.Provider.ExecuteNonQuery(dbcommand);
			}

			// The merge procedures are rebuilt on every call, even when no column changed, because
			// their column lists come from the full requested property set and not from the
			// reported changes.
			if (propertyType == PropertyType.Organization)
            {
                // Organization template placeholders: {0} merge column list, {1} history-log
                // columns, {2} update assignments.
                CreateAlterStoredProcedure(DropMergeOrganizations, "SelleZo.Sequence.Administration.Data.ActiveDirectory.spADSS_MergeOrganizations.sql", new object[] { mergeColumns, historyLogColumns, mergeExpression });
			}

			if (propertyType == PropertyType.User)
            {
                // The employee template takes the same three lists plus {3}, the image MERGE or an
                // empty string; the conflicts template gets the deleted.[...] list as its {0}.
                CreateAlterStoredProcedure(DropMergeEmployees, "SelleZo.Sequence.Administration.Data.ActiveDirectory.spADSS_MergeEmployees.sql", new object[] { mergeColumns, historyLogColumns, mergeExpression, profileImageAdded ? EmployeeImageScript : string.Empty });
				CreateAlterStoredProcedure(DropFindConflictsBeforeMerging, "SelleZo.Sequence.Administration.Data.ActiveDirectory.spADSS_FindConflictsBeforeMerging.sql", new object[] { dropOldHistoryLogColumns });
			}

			return result;
		}

		/// <summary>
		/// Drops the procedure, then reads the embedded SQL template and fills it with
		/// string.Format, so literal braces in the template must be doubled; StringBuilder
		/// arguments are rendered through their ToString. A wrong resource name gives a null
		/// stream, and the StreamReader constructor then throws ArgumentNullException. The drop and
		/// the create are separate commands, so if the create fails the procedure stays dropped.
		/// </summary>
		private void CreateAlterStoredProcedure(string dropScript, string storedProcedureResource, params object[] args)
		{
            var dbcommand = Provider.CreateCommandByCommandType(CommandType.Text, dropScript);
            this.Provider.ExecuteNonQuery(dbcommand);

			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(storedProcedureResource))
			using (StreamReader reader = new StreamReader(stream))
			{
				var script = string.Format(reader.ReadToEnd(), args);

                dbcommand = Provider.CreateCommandByCommandType(CommandType.Text, script);
                this.Provider.ExecuteNonQuery(dbcommand);
			}
		}

		internal static string GetColumnSqlType(string type)
		{
			// Accepts one identifier, optionally in brackets, with an optional length in
			// parentheses: a number, max, or precision and scale. For example nvarchar(255),
			// [int], varbinary(MAX) and decimal(18, 2) pass, while double precision, nvarchar(10)
			// NULL and null all fail with ArgumentException. A valid type is returned unchanged,
			// surrounding spaces included.
			if (type == null || !Regex.IsMatch(type, @"^\s*\[?[A-Za-z_][A-Za-z0-9_]*\]?(\s*\(\s*([0-9]+|max)\s*(,\s*[0-9]+\s*)?\))?\s*$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
			{
				throw new ArgumentException("The column type is not a valid SQL Server data type.", nameof(type));
			}
			return type;
		}

		/// <summary>
		/// For each of tblEmployees, tblADUsers and tblADConflictingUsers, emits an IF NOT EXISTS
		/// column check followed by ALTER TABLE ADD of a nullable column, so running the script
		/// again adds nothing twice. The properties listed in the condition below produce no
		/// script.
		/// </summary>
		private void AddColumnToUserTablesScript(ActiveDirectoryPropertyInfo propertyInfo, StringBuilder builder)
		{
			var propertyName = propertyInfo.PropertyName;
			var type = propertyInfo.PropertySQLType;


			if (propertyName != "givenName" && propertyName != "sn"
				&& propertyName != "sAMAccountName" && propertyName != "mail" && propertyName != "thumbnailPhoto")
			{
				// An invalid type throws here, after spAdmin_UpdateADProperties has already stored
				// the property list but before any DDL runs.
				type = GetColumnSqlType(type);
				// The name is escaped twice: ] doubled for the bracketed identifier and ' doubled
				// for the literal in the existence check, so o'n]e becomes [o'n]]e] and 'o''n]e'.
				var columnName = propertyName.Replace("]", "]]");
				var columnLiteral = propertyName.Replace("'", "''");

				builder.AppendFormat(CheckColumnExistence, "NOT ", columnLiteral, "tblEmployees");
				builder.AppendFormat("ALTER TABLE [dbo].[tblEmployees] ADD [{0}] {1} NULL\n", columnName, type);

				builder.AppendFormat(CheckColumnExistence, "NOT ", columnLiteral, "tblADUsers");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADUsers] ADD [{0}] {1} NULL\n", columnName, type);

				builder.AppendFormat(CheckColumnExistence, "NOT ", columnLiteral, "tblADConflictingUsers");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADConflictingUsers] ADD [{0}] {1} NULL\n", columnName, type);

				// objectGUID also gets unique indexes, run through sp_executesql so they are
				// compiled only when reached, after the ALTER TABLE statements earlier in the
				// batch have created the column; quotes inside are doubled because the text sits
				// in an N'...' literal. The tblEmployees index is filtered on objectGUID IS NOT
				// NULL, so uniqueness applies only to rows that have a value.
				if (propertyName.Equals("objectGUID", StringComparison.OrdinalIgnoreCase))
				{
					builder.Append(@"exec sp_executesql N'
IF NOT EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = ''IX_tblEmployees_objectGUID''
)
    CREATE UNIQUE NONCLUSTERED INDEX [IX_tblEmployees_objectGUID] ON [dbo].[tblEmployees]
	(
		[objectGUID] ASC
	)
    WHERE [objectGUID] IS NOT NULL
    WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
IF NOT EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = ''IX_tblADUsers_objectGUID''
)
    CREATE UNIQUE CLUSTERED INDEX [IX_tblADUsers_objectGUID] ON [dbo].[tblADUsers]
	(
		[objectGUID] ASC        
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]'
");
				}
			}
		}

		private void DropColumnFromUserTablesScript(ActiveDirectoryPropertyInfo propertyInfo, StringBuilder builder)
		{
			var propertyName = propertyInfo.PropertyName;

			// Mirror of the add script: IF EXISTS guards each DROP COLUMN on the same three
			// tables, and the same fixed properties are never dropped.
			if (propertyName != "givenName" && propertyName != "sn"
				&& propertyName != "sAMAccountName" && propertyName != "mail" && propertyName != "thumbnailPhoto")
			{
				// The objectGUID indexes are removed first because SQL Server refuses to drop a
				// column that an index still references; the composite index on tblEmployees is
				// removed as well. Plain quoting is enough here because this text runs directly,
				// not through sp_executesql.
				if (propertyName.Equals("objectGUID", StringComparison.OrdinalIgnoreCase))
				{
					builder.Append(@"
IF EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = 'IX_tblEmployees_objectGUID_fldEmpUseName_fldGroup'
)
    DROP INDEX [IX_tblEmployees_objectGUID_fldEmpUseName_fldGroup] ON [dbo].[tblEmployees]
IF EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = 'IX_tblEmployees_objectGUID'
)
    DROP INDEX [IX_tblEmployees_objectGUID] ON [dbo].[tblEmployees]
IF EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = 'IX_tblADUsers_objectGUID'
)
    DROP INDEX [IX_tblADUsers_objectGUID] ON [dbo].[tblADUsers] WITH ( ONLINE = OFF )
");
				}
				var columnName = propertyName.Replace("]", "]]");
				var columnLiteral = propertyName.Replace("'", "''");

				builder.AppendFormat(CheckColumnExistence, string.Empty, columnLiteral, "tblEmployees");
				builder.AppendFormat("ALTER TABLE [dbo].[tblEmployees] DROP COLUMN [{0}]\n", columnName);

				builder.AppendFormat(CheckColumnExistence, string.Empty, columnLiteral, "tblADUsers");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADUsers] DROP COLUMN [{0}]\n", columnName);

				builder.AppendFormat(CheckColumnExistence, string.Empty, columnLiteral, "tblADConflictingUsers");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADConflictingUsers] DROP COLUMN [{0}]\n", columnName);
			}
		}

		private void AddColumnToOrganizationTablesScript(ActiveDirectoryPropertyInfo propertyInfo, StringBuilder builder)
		{
			var propertyName = propertyInfo.PropertyName;
			var type = propertyInfo.PropertySQLType;


			// Same pattern for organizations, over tblOrganization, tblADOrganization and
			// tblADGroups; only name is exempt.
			if (propertyName != "name")
			{
				type = GetColumnSqlType(type);
				var columnName = propertyName.Replace("]", "]]");
				var columnLiteral = propertyName.Replace("'", "''");

				builder.AppendFormat(CheckColumnExistence, "NOT ", columnLiteral, "tblOrganization");
				builder.AppendFormat("ALTER TABLE [dbo].[tblOrganization] ADD [{0}] {1} NULL\n", columnName, type);

				builder.AppendFormat(CheckColumnExistence, "NOT ", columnLiteral, "tblADOrganization");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADOrganization] ADD [{0}] {1} NULL\n", columnName, type);

				builder.AppendFormat(CheckColumnExistence, "NOT ", columnLiteral, "tblADGroups");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADGroups] ADD [{0}] {1} NULL\n", columnName, type);


				// Only the tblOrganization index is filtered on non-null values; the two AD tables
				// get unfiltered unique clustered indexes, which allow at most one NULL.
				if (propertyName.Equals("objectGUID", StringComparison.OrdinalIgnoreCase))
				{
					builder.Append(@"exec sp_executesql N'
IF NOT EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = ''IX_tblOrganization_objectGUID''
)
    CREATE UNIQUE NONCLUSTERED INDEX [IX_tblOrganization_objectGUID] ON [dbo].[tblOrganization]
	(
		[objectGUID] ASC
	)
    WHERE [objectGUID] IS NOT NULL
    WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
IF NOT EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = ''IX_tblADOrganization_objectGUID''
)
    CREATE UNIQUE CLUSTERED INDEX [IX_tblADOrganization_objectGUID] ON [dbo].[tblADOrganization]
	(
		[objectGUID] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
IF NOT EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = ''IX_tblADGroups_objectGUID''
)
    CREATE UNIQUE CLUSTERED INDEX [IX_tblADGroups_objectGUID] ON [dbo].[tblADGroups]
	(
		[objectGUID] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]'
");
				}
			}
		}

		private void DropColumnFromOrganizationTablesScript(ActiveDirectoryPropertyInfo propertyInfo, StringBuilder builder)
		{
			var propertyName = propertyInfo.PropertyName;

			if (propertyName != "name")
			{
				// The indexes go before the columns for the same reason as in the user drop
				// script.
				if (propertyName.Equals("objectGUID", StringComparison.OrdinalIgnoreCase))
				{
					builder.Append(@"
IF EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = 'IX_tblOrganization_objectGUID'
)
    DROP INDEX [IX_tblOrganization_objectGUID] ON [dbo].[tblOrganization]
IF EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = 'IX_tblADOrganization_objectGUID'
)
    DROP INDEX [IX_tblADOrganization_objectGUID] ON [dbo].[tblADOrganization] WITH ( ONLINE = OFF )
IF EXISTS
(
	SELECT	TOP 1 [object_id]
	FROM	sys.indexes
	WHERE	[name] = 'IX_tblADGroups_objectGUID'
)
    DROP INDEX [IX_tblADGroups_objectGUID] ON [dbo].[tblADGroups] WITH ( ONLINE = OFF )
");
				}

				var columnName = propertyName.Replace("]", "]]");
				var columnLiteral = propertyName.Replace("'", "''");

				builder.AppendFormat(CheckColumnExistence, string.Empty, columnLiteral, "tblOrganization");
				builder.AppendFormat("ALTER TABLE [dbo].[tblOrganization] DROP COLUMN [{0}]\n", columnName);
				
				builder.AppendFormat(CheckColumnExistence, string.Empty, columnLiteral, "tblADOrganization");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADOrganization] DROP COLUMN [{0}]\n", columnName);
				
				builder.AppendFormat(CheckColumnExistence, string.Empty, columnLiteral, "tblADGroups");
				builder.AppendFormat("ALTER TABLE [dbo].[tblADGroups] DROP COLUMN [{0}]\n", columnName);
			}
		}

		public override ActiveDirectoryServiceStatus GetState()
		{
			var result = new ActiveDirectoryServiceStatus();
			var command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_GetState");
			using (var reader = this.Provider.ExecuteReader(command))
			{
				// When the procedure yields no row, the default-constructed status is returned;
				// otherwise the first row's state and its nullable start and end times are used,
				// and any later rows are ignored.
				if (reader.Read())
				{
					result = new ActiveDirectoryServiceStatus(
						reader.Get<ServiceState>("fldState"),
						reader.Get<DateTimeOffset?>("fldLastSyncStartDate"),
						reader.Get<DateTimeOffset?>("fldLastSyncEndDate"));
				}
			}
			return result;
		}

		#endregion
	}
}
