/*
 * Lists the departments returned by the ViewDepartmentsWithoutQueue query as picker items,
 * narrowed by an optional name prefix and paged by the search context. The query runs inside a
 * data context opened for the context's provider and disposed on return. The matching count is
 * written back to context.TotalCount before paging.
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
    public sealed class AllDepartmentsRecipientPickerList : RecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.Department;
        
        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
            {
                IQueryable<IDataRow> data = dataContext.ExecuteDataQuery("ViewDepartmentsWithoutQueue").AsQueryable();

                // Prefix match on fldName that ignores case, so "fin" matches "Finance"; an empty
                // search keeps all rows.
                if (!string.IsNullOrEmpty(context.Search))
                    data = data.Where(row => row.Field<string>("fldName").StartsWith(context.Search, StringComparison.InvariantCultureIgnoreCase));

                context.TotalCount = data.Count();
                // Page is zero-based here: Page 2 with Rows 10 skips 20 rows and takes rows 21 to
                // 30.
                data = data
                    .Skip(context.Page * context.Rows)
                    .Take(context.Rows);

                var result = data
                    .Select(row => new RecipientPickerListItem
                        {
                            Id = row.Field<int>("fldid"),
                            Name = row.Field<string>("fldName")
                        })
                    .ToList();

                return result;
            }
        }
        
        public override string ToString()
            => "All Departments";
    }
}
