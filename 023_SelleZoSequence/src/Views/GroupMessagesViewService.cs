using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The messages and tasks of a group (the portal's group messages): those addressed to the
	/// group itself or to one of its members, with CascadeDown those of the groups below it too
	/// (read through the Obs service), read and filtered as the user's messages are (see
	/// <see cref="MessagesViewService"/>; the same row fields). A host lists it under
	/// sequence.engine/services.
	/// </summary>
	public class GroupMessagesViewService : WorkflowEngineService, IGroupMessagesViewService, IGroupMessagesColumnValuesViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new GroupMessagesViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			return ViewRows.Page(SelectRows(settings), settings, "Id", ListSortDirection.Descending);
		}

		public List<object> GetColumnValues(string columnName, ViewSettings settings)
		{
			return SelectRows(settings).Select(r => { object v; return r.TryGetValue(columnName, out v) ? v : null; })
				.Distinct().ToList();
		}

		private List<Dictionary<string, object>> SelectRows(ViewSettings settings)
		{
			var group = settings as GroupMessagesViewSettings ?? new GroupMessagesViewSettings();
			int userId = Engine.GetCurrentUserWithCheck().UserId;

			var groups = new HashSet<int> { group.GroupId };
			if (group.CascadeDown)
				groups.UnionWith(Engine.GetServiceWithCheck<IObsService3>().GetGroupObsSubTree(group.GroupId).Select(g => g.GroupId));

			var obs = Engine.GetServiceWithCheck<IObsService>();
			var members = new HashSet<int>(groups.SelectMany(g => obs.GetMembers(g)).OfType<User>().Select(u => u.UserId));

			return MessagesViewService.SelectRows(Engine, group, userId, m => (m.OrganizationId != 0 && groups.Contains(m.OrganizationId)) || members.Contains(m.ToId));
		}
	}
}
