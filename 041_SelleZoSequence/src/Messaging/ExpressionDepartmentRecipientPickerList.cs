/*
 * Resolves department recipients from a configured expression. The expression's result is
 * flattened into department ids, and the DepartmentsByDepartmentId query then returns the
 * matching, paged departments along with the total count. Values may be Group or GroupView
 * objects, integers, or text holding an integer; anything unusable is skipped. When nothing
 * resolves to an id, no query runs and the method returns null, leaving TotalCount unchanged.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public sealed class ExpressionDepartmentRecipientPickerList : ExpressionRecipientPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.Department;

        public bool CascadeDown
        {
            get { return Get<bool>("CascadeDown"); }
            set { Set("CascadeDown", value); }
        }

        public override IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context)
        {
            List<RecipientPickerListItem> recipients = null;
            var deptsIds = new List<int>();

            // Evaluates the stored Expression with the context's expression as its argument; the
            // result may be a single value or a collection.
            var value = Expression.Invoke<object>(context.Expression);
            if (value != null)
            {
                // A string is an IEnumerable of char, so it is excluded here and wrapped like any
                // other single value; e.g. "15" becomes one element rather than '1' and '5'.
                IEnumerable values = (value is IEnumerable && !(value is string) ? (IEnumerable)value : new object[] { value });
                foreach (var obj in values)
                {
                    if (obj == null || DBNull.Value.Equals(obj))
                        continue;

                    if (obj is Group)
                    {
                        deptsIds.Add(((Group)obj).GroupId);
                    }
                    else if (obj is GroupView)
                    {
                        deptsIds.Add(((GroupView)obj).GroupId);
                    }
                    else
                    {
                        // Ints are used as they are; other values go through their text, so "42"
                        // yields 42, while "abc" fails TryParse, leaves 0 and is dropped, as is an
                        // explicit 0.
                        var id = 0;
                        if (obj is int)
                            id = (int)obj;
                        else int.TryParse(obj.ToString(), out id);
                        if (id != 0)
                            deptsIds.Add(id);
                    }
                }

                if (deptsIds.Count > 0)
                {
                    // Ids are sent as one comma-separated string, e.g. [3, 7, 12] becomes
                    // "3,7,12".
                    var deptIds = string.Join(",", deptsIds.Select(i => i.ToString()).ToArray());
                    using (var dataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys.internal:Recipients", context.Provider))
                    {
                        string search = null;

                        if (!string.IsNullOrEmpty(context.Search))
                            search = $"{context.Search}%";

                        // The query receives the ids, CascadeDown, the prefix pattern, Rows, Page
                        // and the current total, and reports the full count back in
                        // totalRowsCount.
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

                        recipients = data.Select(row =>
                                         new RecipientPickerListItem()
                                         {
                                             Id = row.Field<int>("OrganizationId"),
                                             Name = row.Field<string>("OrganizationName")
                                         })
                                         .ToList();
                    }
                }
            }

            // Null, not an empty list, when the expression yields nothing or no ids.
            return recipients;
        }

        public override string ToString()
            => $"Departments Expression {(this.CascadeDown ? " (Cascading)" : string.Empty)}";
    }
}
