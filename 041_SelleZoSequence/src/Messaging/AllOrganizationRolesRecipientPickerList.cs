/*
 * Lists the organization roles from the OrganizationRoles query as picker items, using
 * fldTitleDesc as the display name.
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
    public sealed class AllOrganizationRolesRecipientPickerList : RecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.OrganizationRole;

        /// <summary>
        /// Search is declared unsupported, and GetRecipients reads neither Search, Page nor Rows,
        /// so every row comes back in one list.
        /// </summary>
        public override bool SupportsSearching => false;

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            // The data context is disposed on return, after ToList has already read the rows.
            using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
            {
                var data = dataContext.ExecuteDataQuery("OrganizationRoles");
                // TotalCount equals the number of rows returned, since no filter or paging is
                // applied.
                context.TotalCount = data.Count();

                var result = data.Select(row =>
                             new RecipientPickerListItem
                             {
                                 Id = row.Field<int>("fldid"),
                                 Name = row.Field<string>("fldTitleDesc")
                             })
                             .ToList();

                return result;
            }
        }

        public override string ToString()
            => "All Organization Roles";
    }
}
