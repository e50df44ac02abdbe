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
	/// The users the current user may act for (the portal's delegators, whom the user logs on as):
	/// the original users (fldOrgEmp) of the current delegations that the engine's delegation store
	/// gives for the current user and that name the current user as the replacement
	/// (fldReplaceEmp), each once. It reads the <see cref="IDelegationDataProvider"/> of the
	/// persistence section itself, as the delegation service does. Each row holds UserId,
	/// UserName and DisplayName; ordered by DisplayName unless the settings say otherwise. A host
	/// lists it under sequence.engine/services.
	/// </summary>
	public class UserDelegatorsViewService : WorkflowEngineService, IDelegatorsViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new ViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			int userId = Engine.GetCurrentUserWithCheck().UserId;
			DataSet store = Engine.GetDataProviderWithCheck<IDelegationDataProvider>().GetDelegationItemsByUserId(userId, false, Engine.GetEngineTime());
			var obs = Engine.GetServiceWithCheck<IObsService>();

			var rows = new List<Dictionary<string, object>>();
			DataTable table = store != null && store.Tables.Count > 0 ? store.Tables[0] : null;
			var delegators = table == null || !table.Columns.Contains("fldReplaceEmp") || !table.Columns.Contains("fldOrgEmp")
				? Enumerable.Empty<int>()
				: table.Rows.Cast<DataRow>()
					.Where(r => !Convert.IsDBNull(r["fldReplaceEmp"]) && Convert.ToInt32(r["fldReplaceEmp"]) == userId && !Convert.IsDBNull(r["fldOrgEmp"]))
					.Select(r => Convert.ToInt32(r["fldOrgEmp"])).Distinct();
			foreach (int delegatorId in delegators)
			{
				IUserInfo user = obs.GetUserByUserId(delegatorId);
				if (user == null)
					continue;

				rows.Add(new Dictionary<string, object>
				{
					{ "UserId", user.UserId },
					{ "UserName", user.UserName },
					{ "DisplayName", user.DisplayName }
				});
			}

			return ViewRows.Page(rows, settings, "DisplayName", ListSortDirection.Ascending);
		}
	}
}
