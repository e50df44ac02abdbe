/*
 * Keeps per-element source control state in SQL Server: who has a workflow element checked out,
 * and a numbered history of checked-in definitions. Every query is keyed on the workflow id and
 * element id pair, which Command binds. Every query also runs through the DataProvider built in
 * Initialize, so Initialize must run before any other call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.SourceControl;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// Sql Server source control data provider: the check-outs in tblSourceControlCheckOuts and the
	/// versions in tblSourceControlVersions (SourceControl.sql beside this file).
	/// </summary>
	internal sealed class SqlSourceControlDataProvider : ISourceControlDataProvider
	{
		private DataProvider provider;

		public void Initialize(NameValueCollection config)
		{
			provider = DataProviderFactory.Create(config);
		}

		DbCommand Command(string sql, Guid workflowId, Guid workflowElementId)
		{
			DbCommand command = provider.CreateCommandByCommandType(CommandType.Text, sql);
			command.AddInParameter("@workflowId", DbType.Guid, workflowId);
			command.AddInParameter("@elementId", DbType.Guid, workflowElementId);
			return command;
		}

		public int GetCheckedOutByUserId(Guid workflowId, Guid workflowElementId)
		{
			object value = provider.ExecuteScalar(Command("SELECT fldUserId FROM tblSourceControlCheckOuts WHERE fldWorkflowId = @workflowId AND fldElementId = @elementId", workflowId, workflowElementId));
			// No row and a null column both give 0. This is the same value SetCheckedOutByUserId
			// takes to clear the check-out.
			return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
		}

		public void SetCheckedOutByUserId(Guid workflowId, Guid workflowElementId, int userId)
		{
			// One batch deletes the current row before inserting, so a pair never holds more than
			// one check-out row, and a userId of 0 leaves it with none.
			DbCommand command = Command("DELETE FROM tblSourceControlCheckOuts WHERE fldWorkflowId = @workflowId AND fldElementId = @elementId; "
				+ "IF @userId <> 0 INSERT INTO tblSourceControlCheckOuts (fldWorkflowId, fldElementId, fldUserId) VALUES (@workflowId, @elementId, @userId)", workflowId, workflowElementId);
			command.AddInParameter("@userId", DbType.Int32, userId);
			provider.ExecuteNonQuery(command);
		}

		public int AddVersion(Guid workflowId, Guid workflowElementId, SourceControlVersion version, string definition)
		{
			// The next number is the highest stored for the pair plus one, or 1 for the first
			// version, so versions 1, 2 and 3 give 4. UPDLOCK and HOLDLOCK keep the rows read for
			// MAX locked until the transaction ends, so two check-ins at once cannot take the same
			// number.
			DbCommand command = Command("INSERT INTO tblSourceControlVersions (fldWorkflowId, fldElementId, fldVersionId, fldLabelName, fldDescription, fldCheckInDate, fldUserDisplayName, fldDefinition) "
				+ "OUTPUT INSERTED.fldVersionId SELECT @workflowId, @elementId, ISNULL(MAX(fldVersionId), 0) + 1, @labelName, @description, @checkInDate, @userDisplayName, @definition "
				+ "FROM tblSourceControlVersions WITH (UPDLOCK, HOLDLOCK) WHERE fldWorkflowId = @workflowId AND fldElementId = @elementId", workflowId, workflowElementId);
			command.AddInParameter("@labelName", DbType.String, version.LabelName);
			command.AddInParameter("@description", DbType.String, version.Description);
			command.AddInParameter("@checkInDate", DbType.DateTime, version.CheckInDate);
			command.AddInParameter("@userDisplayName", DbType.String, version.UserDisplayName);
			command.AddInParameter("@definition", DbType.String, definition);
			// OUTPUT returns the new number as the scalar result, and it is also written back into
			// the version passed in.
			version.VersionId = Convert.ToInt32(provider.ExecuteScalar(command));
			return version.VersionId;
		}

		public IList<SourceControlVersion> GetVersions(Guid workflowId, Guid workflowElementId)
		{
			var versions = new List<SourceControlVersion>();
			// Rows come in ascending version order and without the definition, which
			// GetVersionDefinition loads for one version. Text columns may be null, but the
			// check-in date is read without a null check.
			using (IDataReader reader = provider.ExecuteReader(Command("SELECT fldVersionId, fldLabelName, fldDescription, fldCheckInDate, fldUserDisplayName FROM tblSourceControlVersions "
				+ "WHERE fldWorkflowId = @workflowId AND fldElementId = @elementId ORDER BY fldVersionId", workflowId, workflowElementId)))
			{
				while (reader.Read())
				{
					versions.Add(new SourceControlVersion
					{
						VersionId = reader.GetInt32(0),
						LabelName = reader.IsDBNull(1) ? null : reader.GetString(1),
						Description = reader.IsDBNull(2) ? null : reader.GetString(2),
						CheckInDate = reader.GetDateTime(3),
						UserDisplayName = reader.IsDBNull(4) ? null : reader.GetString(4)
					});
				}
			}
			return versions;
		}

		public string GetVersionDefinition(Guid workflowId, Guid workflowElementId, int versionId)
		{
			DbCommand command = Command("SELECT fldDefinition FROM tblSourceControlVersions WHERE fldWorkflowId = @workflowId AND fldElementId = @elementId AND fldVersionId = @versionId", workflowId, workflowElementId);
			command.AddInParameter("@versionId", DbType.Int32, versionId);
			object value = provider.ExecuteScalar(command);
			// Returns null both when no such version exists and when its stored definition is
			// null.
			return value == null || value == DBNull.Value ? null : (string)value;
		}
	}
}
