namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using System;
	using System.Linq;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Linq;
	using DataContextManager = SelleZo.Sequence.Data.DataContextManager;

	/// <summary>
	/// The page of employees or departments the available list shows: the rows of the recipients
	/// model's employee and department views whose name starts with the search text (any case), in
	/// name order; the context gets the count of every match. RefreshAvailableMembers calls it; it
	/// reads the same views the recipient pickers read.
	/// </summary>
	public partial class MappingTargetSelector
	{
		private IQueryable<IDataRow> GetEmployees(MemberListSearchContext context)
		{
			return GetMembers(context, "ViewComboEmpNew", "EmpName");
		}

		private IQueryable<IDataRow> GetDepartments(MemberListSearchContext context)
		{
			return GetMembers(context, "ViewDepartmentsWithoutQueue", "fldName");
		}

		private static IQueryable<IDataRow> GetMembers(MemberListSearchContext context, string queryName, string nameField)
		{
			using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
			{
				IQueryable<IDataRow> data = dataContext.ExecuteDataQuery(queryName).AsQueryable();

				if (!string.IsNullOrEmpty(context.Search))
					data = data.Where(row => (row.Field<string>(nameField) ?? string.Empty).StartsWith(context.Search, StringComparison.InvariantCultureIgnoreCase));

				context.TotalCount = data.Count();
				return data
					.OrderBy(row => row.Field<string>(nameField))
					.Skip(context.Page * context.Rows)
					.Take(context.Rows)
					.ToList()
					.AsQueryable();
			}
		}
	}
}
