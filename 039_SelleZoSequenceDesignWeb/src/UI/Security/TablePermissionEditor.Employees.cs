namespace SelleZo.Sequence.Design.Web.UI.Security
{
	using System;
	using System.Linq;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Linq;
	using DataContextManager = SelleZo.Sequence.Data.DataContextManager;

	/// <summary>
	/// The page of employees the available list shows: the rows of the recipients model's employee
	/// view whose name starts with the search text (any case), in name order; the context gets the
	/// count of every match. RefreshAvailableEmployees calls it; it reads the view the recipient
	/// pickers read.
	/// </summary>
	public partial class TablePermissionEditor
	{
		private static IQueryable<IDataRow> GetEmployees(EmployeesListSearchContexts context)
		{
			using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
			{
				IQueryable<IDataRow> data = dataContext.ExecuteDataQuery("ViewComboEmpNew").AsQueryable();

				if (!string.IsNullOrEmpty(context.Search))
					data = data.Where(row => (row.Field<string>("EmpName") ?? string.Empty).StartsWith(context.Search, StringComparison.InvariantCultureIgnoreCase));

				context.TotalCount = data.Count();
				return data
					.OrderBy(row => row.Field<string>("EmpName"))
					.Skip(context.Page * context.Rows)
					.Take(context.Rows)
					.ToList()
					.AsQueryable();
			}
		}
	}
}
