/*
 * Lists a configured set of departments in one of two ways, chosen by CascadeDown. When it is
 * false, the department entries stored in the inherited Recipients collection are filtered,
 * counted, sorted and paged in memory. When it is true, their ids go to the
 * DepartmentsByDepartmentId query, which does the search, paging and counting on the data side.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public sealed class PredefinedDepartmentsRecipientPickerList : PredefinedUserRecipientsPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.Department;

        public bool CascadeDown
        {
            get { return Get<bool>("CascadeDown"); }
            set { Set("CascadeDown", value); }
        }

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            var result = new List<RecipientPickerListItem>();

            // Without cascading, no data context is opened and results come only from the stored
            // entries.
            if (!CascadeDown)
            {
                IQueryable<DepartmentRecipient> data = Recipients
                    .AsQueryable()
                    .OfType<DepartmentRecipient>();

                // Case-insensitive ordinal prefix match on the stored Name, e.g. "hr" matches "HR
                // Payroll".
                if (!string.IsNullOrEmpty(context.Search))
                    data = data.Where(i => i.Name.StartsWith(context.Search, StringComparison.OrdinalIgnoreCase));

                // Counts the filtered entries before paging, so it reports all matches, not the
                // page size.
                context.TotalCount = data.Count();

                // Sorting by Name happens before Skip and Take, so Page 1 with Rows 5 returns
                // sorted entries 6 to 10.
                result = data
                    .OrderBy(i => i.Name)
                    .Skip(context.Page * context.Rows)
                    .Take(context.Rows)
                    .Select(i => new RecipientPickerListItem()
                    {
                        Id = i.OrgId,
                        Name = i.Name
                    })
                    .ToList();
            }
            else
            {
                using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
                {
                    // Same id string as in the members list: only DepartmentRecipient OrgIds,
                    // joined with commas.
                    var deptIds = string.Join(",", Recipients
                            .OfType<DepartmentRecipient>()
                            .Select(r => r.OrgId.ToString())
                            .ToArray());

                    string search = null;

                    if (!string.IsNullOrEmpty(context.Search))
                        search = $"{context.Search}%";

                    // CascadeDown is always true in this branch; the count the query reports in
                    // totalRowsCount then replaces TotalCount.
                    var data = dataContext.ExecuteDataQuery("DepartmentsByDepartmentId", new object[]
                    {
                        deptIds,
                        CascadeDown,
                        search,
                        context.Rows,
                        context.Page,
                        context.TotalCount
                    });

                    context.TotalCount = (int)data.Parameters["totalRowsCount"];

                    result = data.Select(row =>
                                 new RecipientPickerListItem()
                                 {
                                     Id = row.Field<int>("OrganizationId"),
                                     Name = row.Field<string>("OrganizationName")
                                 })
                                 .ToList();
                }
            }

            return result;
        }

        public override string ToString()
            => $"Predefined Departments{(this.CascadeDown ? " (Cascading)" : string.Empty)}";
    }
}
