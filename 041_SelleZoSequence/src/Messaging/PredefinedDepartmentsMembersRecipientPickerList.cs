/*
 * Lists the users who belong to a configured set of departments. The department entries in the
 * inherited Recipients collection are turned into an id string. That string is passed, with
 * CascadeDown and the search and paging values, to the UsersByDepartmentId query. The query
 * returns the page of users and reports the total match count, which replaces context.TotalCount.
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
    public sealed class PredefinedDepartmentsMembersRecipientPickerList : PredefinedUserRecipientsPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.User;

        /// <summary>
        /// Read and written under the key "CascadeDown" and forwarded to the query unchanged.
        /// </summary>
        public bool CascadeDown
        {
            get { return Get<bool>("CascadeDown"); }
            set { Set("CascadeDown", value); }
        }

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            var result = new List<RecipientPickerListItem>();

            using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
            {
                // Only DepartmentRecipient entries count and other recipient types in the
                // collection are ignored; e.g. OrgIds 4 and 9 give "4,9".
                var deptIds = string.Join(",", Recipients
                        .OfType<DepartmentRecipient>()
                        .Select(r => r.OrgId.ToString())
                        .ToArray());

                string search = null;

                // Prefix pattern: "Mar" is sent as "Mar%", and an empty search sends null.
                if (!string.IsNullOrEmpty(context.Search))
                    search = $"{context.Search}%";

                var data = dataContext.ExecuteDataQuery("UsersByDepartmentId", new object[]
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
                                 Id = row.Field<int>("EmpId"),
                                 Name = row.Field<string>("EmpName"),
                                 Email = row.Field<string>("Email")
                             }).ToList();
            }

            return result;
        }

        public override string ToString()
            => $"Predefined Departments Users{(this.CascadeDown ? " (Cascading)" : string.Empty)}";
    }
}
