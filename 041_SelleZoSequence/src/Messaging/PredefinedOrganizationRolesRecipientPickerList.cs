/*
 * Lists the predefined organization roles stored in the inherited Recipients collection. They are
 * filtered by a case-insensitive name prefix, sorted by name and paged in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public sealed class PredefinedOrganizationRolesRecipientPickerList : PredefinedUserRecipientsPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.OrganizationRole;

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            var result = new List<RecipientPickerListItem>();

            IQueryable<Recipient> data = Recipients.AsQueryable();

            if(!string.IsNullOrEmpty(context.Search))
                data = data.Where(i => i.Name.StartsWith(context.Search, StringComparison.OrdinalIgnoreCase));

            // Counted before paging, over every entry that passes the search filter.
            context.TotalCount = data.Count();

            // The cast comes after Skip and Take, so only the entries on the requested page are
            // converted to ObsRoleRecipient, whose RecipientOrganizationRoleIdInternal becomes the
            // item id.
            result = data
                .OrderBy(i => i.Name)
                .Skip(context.Page * context.Rows)
                .Take(context.Rows)
                .Cast<ObsRoleRecipient>()
                .Select(i => new RecipientPickerListItem()
                {
                    Id = i.RecipientOrganizationRoleIdInternal,
                    Name = i.Name
                })
                .ToList();

            return result;
        }

        public override string ToString()
            => "Predefined Organization Roles";
    }
}
