/*
 * Lists the signed-in user's departments through the CurrentUserDepartments query, which applies
 * the prefix search, paging and counting on the data side. The stored CascadeDown flag is
 * forwarded to the query unchanged. Rows map to items by OrganizationId and OrganizationName.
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
    public sealed class CurrentUserDepartmentsRecipientPickerList : RecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.Department;

        /// <summary>
        /// Read and written through Get and Set under the key "CascadeDown". ToString appends "
        /// (Cascading)" when it is true.
        /// </summary>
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

                // An empty search passes null; otherwise a trailing % is added, so "Sal" is sent
                // as "Sal%".
                if (!string.IsNullOrEmpty(context.Search))
                    search = $"{context.Search}%";

                var data = dataContext.ExecuteDataQuery("CurrentUserDepartments", new object[]
                {
                    SecurityManager.CurrentAuthenticatedUser.CurrentUserInfo.UserId,
                    CascadeDown,
                    search,
                    context.Rows,
                    context.Page,
                    context.TotalCount
                });

                // TotalCount comes from the query's totalRowsCount output, not from the length of
                // the returned page.
                context.TotalCount = (int)data.Parameters["totalRowsCount"];

                var result = data.Select(row =>
                            new RecipientPickerListItem()
                            {
                                Id = row.Field<int>("OrganizationId"),
                                Name = row.Field<string>("OrganizationName")
                            })
                            .ToList();

                return result;
            }
        }

        public override string ToString()
            => $"Current User's Departments{(this.CascadeDown ? " (Cascading)" : string.Empty)}";
    }
}
