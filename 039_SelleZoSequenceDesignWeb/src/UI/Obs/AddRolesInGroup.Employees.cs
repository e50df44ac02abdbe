using System;
using System.Linq;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    using Data = SelleZo.Sequence.Data; // found before the SelleZo.Sequence.Design.Web.UI.Data namespace

    /// <summary>
    /// The page of employees the available list shows: the rows of the "Employees" query of the
    /// sys:Employees model whose name contains the search text (any case), in name order.
    /// RefreshAvailableMembers calls it.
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

                // The count covers every match, before paging; the page number is zero-based.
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
