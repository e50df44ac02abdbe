/*
 * Lists predefined user recipients stored in the list itself, applying a case-insensitive
 * name-prefix filter, a name sort and paging in memory. The department, organization-role and
 * process-role predefined lists derive from it and reuse its Recipients collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public class PredefinedUserRecipientsPickerList : RecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.User;

        /// <summary>
        /// Obtained through GetOrCreate under the key "RecipientCollection"; every derived list
        /// reads its entries from here.
        /// </summary>
        public PredefinedRecipientCollection Recipients => GetOrCreate<PredefinedRecipientCollection>("RecipientCollection");

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            var result = new List<RecipientPickerListItem>();

            IQueryable<Recipient> data = Recipients.AsQueryable();

            if (!string.IsNullOrEmpty(context.Search))
                data = data.Where(i => i.Name.StartsWith(context.Search, StringComparison.OrdinalIgnoreCase));

            context.TotalCount = data.Count();

            // Entries on the requested page are cast to UserRecipient to read UserId and Email.
            result = data
                .OrderBy(i => i.Name)
                .Skip(context.Page * context.Rows)
                .Take(context.Rows)
                .Cast<UserRecipient>()
                .Select(i => new RecipientPickerListItem()
                {
                    Id = i.UserId,
                    Name = i.Name,
                    Email = i.Email
                })
                .ToList();

            return result;
        }

        public override string ToString()
            => "Predefined Users";
    }
}
