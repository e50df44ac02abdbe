/*
 * Treats two indexes as equal when both are non-null, their names match ignoring case, and
 * IsIndexSameDefinition holds. The hash is built from the column names and orderings only, so a
 * name that differs only in case still lands in the same bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Data.Indexes
{
    public class DbIndexDefinitionComparer : IEqualityComparer<IDbTableIndex>
    {
        public bool Equals(IDbTableIndex x, IDbTableIndex y)
        {
            if (x != null && y != null && x.Name.Equals(y.Name, StringComparison.OrdinalIgnoreCase) && x.IsIndexSameDefinition(y))
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(IDbTableIndex obj)
        {
            // For example, a single column fldKey with ascending ordering hashes the string
            // "fldKeyAscending".
            return string.Join("", obj.Columns.Select(x => x.Name + x.ColumnOrdering.ToString()).ToArray()).GetHashCode();
        }
    }
}
