/*
 * Lists users from the ViewComboEmpNew query as picker items carrying id, name and email. It
 * applies an optional name-prefix filter and paging from the search context. The filtered count
 * goes into context.TotalCount before paging.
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
    public sealed class AllUsersRecipientPickerList : RecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.User;
        
        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
            {
                IQueryable<IDataRow> data = dataContext.ExecuteDataQuery("ViewComboEmpNew").AsQueryable();

                if(!string.IsNullOrEmpty(context.Search))
                    data = data.Where(row => row.Field<string>("EmpName").StartsWith(context.Search, StringComparison.InvariantCultureIgnoreCase));
                
                // Counted after the search filter but before paging, so TotalCount reports all
                // matches rather than the page size.
                context.TotalCount = data.Count();
                // Sorting by EmpName before Skip keeps pages stable: Page 1 with Rows 25 returns
                // sorted matches 26 to 50.
                data = data
                    .OrderBy(row => row.Field<string>("EmpName"))
                    .Skip(context.Page * context.Rows)
                    .Take(context.Rows);
                
                // fldid is read as text and parsed, so a non-numeric value makes int.Parse throw a
                // FormatException.
                var result = data
                    .Select(row => new RecipientPickerListItem
                        {
                            Id = int.Parse(row.Field<string>("fldid")), 
                            Name = row.Field<string>("EmpName"),
                            Email = row.Field<string>("Email")
                        })
                    .ToList();

                return result;
            }
        }
        
        public override string ToString()
            => "All Users";
    }
}
