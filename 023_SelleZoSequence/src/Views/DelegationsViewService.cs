using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// A user's delegations (the portal's delegation list): the delegations the engine's delegation
	/// store gives for the user (ViewUserIdDelegations, 0 for the current user), with past ones when
	/// ShowHistory is set, as of the engine's time. It reads the <see cref="IDelegationDataProvider"/> of
	/// the persistence section itself, as the delegation service does. Each row holds
	/// the columns of the store's delegation table (fldOrgEmp, fldReplaceEmp, fldStartDate,
	/// fldEndDate...), and OriginalUser and ReplaceUser, the display names of fldOrgEmp and
	/// fldReplaceEmp; in the store's order unless the settings say otherwise. A host lists it
	/// under sequence.engine/services.
	/// </summary>
	public class DelegationsViewService : WorkflowEngineService, IDelegationsViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new DelegationsViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			var delegations = settings as DelegationsViewSettings ?? new DelegationsViewSettings();
			int userId = delegations.ViewUserIdDelegations != 0 ? delegations.ViewUserIdDelegations : Engine.GetCurrentUserWithCheck().UserId;

			DataSet store = Engine.GetDataProviderWithCheck<IDelegationDataProvider>().GetDelegationItemsByUserId(userId, delegations.ShowHistory, Engine.GetEngineTime());
			return ViewRows.Page(Rows(Engine, store), settings, null, ListSortDirection.Ascending);
		}

		/// <summary>
		/// The rows of the store's delegation table (its first), with the two users' names.
		/// </summary>
		private static List<Dictionary<string, object>> Rows(IWorkflowEngine engine, DataSet store)
		{
			var rows = new List<Dictionary<string, object>>();
			if (store == null || store.Tables.Count == 0)
				return rows;

			var obs = engine.GetServiceWithCheck<IObsService>();
			DataTable table = store.Tables[0];
			foreach (DataRow delegation in table.Rows)
			{
				var row = table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => delegation[c]);
				row["OriginalUser"] = DisplayName(obs, row, "fldOrgEmp");
				row["ReplaceUser"] = DisplayName(obs, row, "fldReplaceEmp");
				rows.Add(row);
			}
			return rows;
		}

		private static string DisplayName(IObsService obs, Dictionary<string, object> row, string column)
		{
			object id;
			if (!row.TryGetValue(column, out id) || id == null || Convert.IsDBNull(id))
				return null;

			IUserInfo user = obs.GetUserByUserId(Convert.ToInt32(id));
			return user != null ? user.DisplayName : null;
		}
	}
}
