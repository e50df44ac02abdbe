using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Groups
{
	/// <summary>
	/// Searches the organisation's groups through the Obs service (the studio's and the designer's
	/// group search pages): the settings' criteria, which the pages escape for a LIKE clause, are
	/// read back as typed and handed to the Obs service's name search (which escapes them itself);
	/// an exact search matches the whole name, a search by path the groups whose path holds the text,
	/// any other mode the groups whose name holds it. Each row holds fldId, fldName, fldPath and
	/// fldNumberPath (the path of group numbers the organisation tree opens); ordered by fldPath
	/// unless the settings say otherwise. A host lists it under sequence.engine/services.
	/// </summary>
	public class GroupSearchService : WorkflowEngineService, IGroupSearchService
	{
		public ViewSettings CreateViewSettings()
		{
			return new GroupSearchViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			var search = settings as GroupSearchViewSettings ?? new GroupSearchViewSettings();
			var obs = Engine.GetServiceWithCheck<IObsService>();
			string text = Unescape(search.SearchCriteria ?? "");

			IEnumerable<Group> groups;
			if (search.SearchMode == GroupSearchMode.ByPath)
				groups = obs.GetGroupsByGroupName("", ObsSearchFilter.Contains).Where(g => ViewRows.Contains(g.Path, text));
			else
				groups = obs.GetGroupsByGroupName(text, search.SearchMode == GroupSearchMode.Exact ? ObsSearchFilter.Exact : ObsSearchFilter.Contains);

			var rows = groups.Select(g => new Dictionary<string, object>
			{
				{ "fldId", g.GroupId },
				{ "fldName", g.DisplayName },
				{ "fldPath", g.Path },
				{ "fldNumberPath", obs.GetGroupNumberPath(g.GroupId) }
			}).ToList();

			return ViewRows.Page(rows, settings, "fldPath", ListSortDirection.Ascending);
		}

		/// <summary>
		/// The text typed, from the pages' LIKE-clause literal (quotes doubled, wildcards bracketed).
		/// </summary>
		static string Unescape(string literal)
		{
			return literal.Replace("[%]", "%").Replace("[_]", "_").Replace("[[]", "[").Replace("''", "'");
		}
	}
}
