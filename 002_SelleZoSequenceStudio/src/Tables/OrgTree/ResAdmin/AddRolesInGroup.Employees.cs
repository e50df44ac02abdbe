using System;
using System.Linq;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
	using Data = SelleZo.Sequence.Data;

	/// <summary>
	/// The page of employees the available list shows: the rows of the "Employees" query of the sys:Employees model
	/// whose name contains the search text (any case), in name order; the count covers every match. The available members'
	/// refresh reads it.
	/// </summary>
	public partial class AddRolesInGroup
	{
		private IQueryable<IDataRow> GetEmployees(MemberListSearchContext context)
		{
			using (var dataContext = Data.DataContextManager.CreateDataContext("sys:Employees", context.Provider))
			{
				IQueryable<IDataRow> data = dataContext.GetDataQuery("Employees");

				if (!string.IsNullOrEmpty(context.Search))
					data = data.Where(row => (row.Field<string>("Name") ?? string.Empty).IndexOf(context.Search, StringComparison.CurrentCultureIgnoreCase) >= 0);

				context.TotalCount = data.Count();
				return data
					.OrderBy(row => row.Field<string>("Name"))
					.Skip(context.Page * context.Rows)
					.Take(context.Rows)
					.ToList()
					.AsQueryable();
			}
		}
	}
}
