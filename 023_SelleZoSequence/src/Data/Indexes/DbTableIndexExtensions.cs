using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Data.Indexes
{
    /// <summary>
    /// Comparisons of index definitions, as used to decide which indexes of a table must be
    /// created, dropped or rebuilt.
    /// </summary>
    internal static class DbTableIndexExtensions
    {
        internal static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        internal static bool IsDescending(this eColumnOrderType ordering)
        {
            return ordering == eColumnOrderType.Descending;
        }

        /// <summary>
        /// Same definition: clustered and unique flags, the key columns in order with their
        /// ordering, and the same set of included columns. Column names compare ignoring case.
        /// Only what is read back from the database counts, so the name, filter and compression
        /// are left out.
        /// </summary>
        internal static bool IsIndexSameDefinition(this IDbTableIndex index, IDbTableIndex other)
        {
            if (index.IsClustered != other.IsClustered || index.IsUnique != other.IsUnique)
                return false;

            if (index.Columns.Count != other.Columns.Count)
                return false;

            for (int i = 0; i < index.Columns.Count; i++)
            {
                if (!string.Equals(index.Columns[i].Name, other.Columns[i].Name, StringComparison.OrdinalIgnoreCase)
                    || index.Columns[i].ColumnOrdering != other.Columns[i].ColumnOrdering)
                    return false;
            }

            var includes = index.IncludeColumns ?? new List<string>();
            var otherIncludes = other.IncludeColumns ?? new List<string>();
            return new HashSet<string>(includes, StringComparer.OrdinalIgnoreCase).SetEquals(otherIncludes);
        }

        /// <summary>
        /// An index is contained in another when its key columns (with their ordering) are the
        /// leading key columns of the other and the other covers each of its included columns,
        /// so the other index serves every query this one serves.
        /// </summary>
        internal static bool IsIndexContainedInOneOf(this IDbTableIndex index, IEnumerable<IDbTableIndex> others, out string containedIn)
        {
            foreach (IDbTableIndex other in others)
            {
                if (index.Columns.Count > other.Columns.Count)
                    continue;

                bool leading = true;
                for (int i = 0; i < index.Columns.Count && leading; i++)
                {
                    leading = string.Equals(index.Columns[i].Name, other.Columns[i].Name, StringComparison.OrdinalIgnoreCase)
                        && index.Columns[i].ColumnOrdering == other.Columns[i].ColumnOrdering;
                }

                var covered = new HashSet<string>(other.Columns.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
                covered.UnionWith(other.IncludeColumns ?? new List<string>());

                if (leading && (index.IncludeColumns ?? new List<string>()).All(covered.Contains))
                {
                    containedIn = other.Name;
                    return true;
                }
            }

            containedIn = null;
            return false;
        }
    }
}
