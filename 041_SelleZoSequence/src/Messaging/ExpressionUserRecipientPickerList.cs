/*
 * Builds a user recipient list from an evaluated expression. IUserInfo and UserView results become
 * items directly, while integer or numeric-text ids are looked up one by one through the
 * IObsService taken from the context's service provider. Searching, counting, sorting and paging
 * then happen in memory over the collected items.
 */
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public sealed class ExpressionUserRecipientPickerList : ExpressionRecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.User;

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            var users = new List<RecipientPickerListItem>();
            var usersIds = new List<int>();

            var value = Expression.Invoke<object>(context.Expression);
            if (value != null)
            {
                // Strings are wrapped rather than enumerated, so a single id like "17" stays one
                // value.
                IEnumerable values = (value is IEnumerable && !(value is string) ? (IEnumerable)value : new object[] { value });

                foreach (var obj in values)
                {
                    if (obj == null || DBNull.Value.Equals(obj))
                        continue;

                    if (obj is IUserInfo)
                    {
                        users.Add(new RecipientPickerListItem()
                        {
                            Id = ((IUserInfo)obj).UserId,
                            Name = ((IUserInfo)obj).DisplayName,
                            Email = ((IUserInfo)obj).Email
                        });
                    }
                    else if (obj is UserView)
                    {
                        users.Add(new RecipientPickerListItem()
                        {
                            Id = ((UserView)obj).UserId,
                            Name = ((UserView)obj).DisplayName,
                            Email = ((UserView)obj).Email
                        });
                    }
                    else
                    {
                        // Non-numeric text fails TryParse and leaves 0, which is skipped along
                        // with an explicit 0.
                        var id = 0;
                        if (obj is int)
                            id = (int)obj;
                        else int.TryParse(obj.ToString(), out id);
                        if (id != 0)
                            usersIds.Add(id);
                    }
                }

                if (usersIds.Count > 0)
                {
                    // One GetUserByUserId call is made per id, in collection order, and the
                    // results are appended after the directly supplied users.
                    IObsService obsSvc = (IObsService)context.Provider.GetService(typeof(IObsService));
                    for (var j = 0; j < usersIds.Count; j++)
                    {
                        var userInfo = obsSvc.GetUserByUserId(usersIds[j]);
                        users.Add(new RecipientPickerListItem()
                        {
                            Id = userInfo.UserId,
                            Name = userInfo.DisplayName,
                            Email = userInfo.Email
                        });
                    }
                }
            }

            // Unlike the other lists, search here is a case-insensitive substring match on Name,
            // so "ann" matches "Joanne".
            if (!string.IsNullOrEmpty(context.Search))
                users = users.Where(i => i.Name.ToLower().Contains(context.Search.ToLower())).ToList();

            // Counted after the search filter and before paging, so it reflects all matches.
            context.TotalCount = users.Count;

            // Sorted by Name, after which Page and Rows select the slice; Rows 10 with Page 0
            // returns the first ten names.
            users = users
                .Distinct()
                .OrderBy(i => i.Name)
                .Skip(context.Rows * context.Page)
                .Take(context.Rows)
                .ToList();

            return users;
        }

        public override string ToString()
            => "Users Expression";
    }
}
