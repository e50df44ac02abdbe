/*
 * Lists the users in the signed-in user's departments by running the CurrentUserDepartmentUsers
 * query, which does the filtering, paging and counting on the data side. The CascadeDown flag is
 * kept in the list's stored settings and passed through to that query. The total that the query
 * reports replaces context.TotalCount.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public sealed class CurrentUserDepartmentsMembersRecipientPickerList : RecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.User;

        public bool CascadeDown
        {
            get { return Get<bool>("CascadeDown"); }
            set { Set("CascadeDown", value); }
        }

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
            {
                string search = null;

                // A non-empty search becomes a prefix pattern, e.g. "Jo" becomes "Jo%"; otherwise
                // null is passed.
                if (!string.IsNullOrEmpty(context.Search))
                    search = $"{context.Search}%";

                // Arguments are positional: user id, CascadeDown, pattern, page size, page and the
                // current total.
                var data = dataContext.ExecuteDataQuery("CurrentUserDepartmentUsers", new object[]
                {
                    SecurityManager.CurrentAuthenticatedUser.CurrentUserInfo.UserId,
                    CascadeDown,
                    search,
                    context.Rows,
                    context.Page,
                    context.TotalCount
                });

                // The query returns the full match count in its totalRowsCount parameter, which
                // overwrites the value passed in.
                context.TotalCount = (int)data.Parameters["totalRowsCount"];

                var result = data.Select(row =>
                        new RecipientPickerListItem()
                        {
                            Id = row.Field<int>("EmployeeId"),
                            Name = row.Field<string>("EmployeeName"),
                            Email = row.Field<string>("Email")
                        })
                        .ToList();

                return result;
            }
        }

        public override string ToString()
            => $"Current user's Departments Users{(this.CascadeDown ? " (Cascading)" : string.Empty)}";
    }
}
