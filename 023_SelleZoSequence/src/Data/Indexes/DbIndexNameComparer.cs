/*
 * Equality by exact, case-sensitive index name. A null index or a null name on the first argument
 * always counts as unequal. GetHashCode throws for a null or blank name, so set operations using
 * this comparer reject unnamed indexes.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data.Indexes
{
    public class DbIndexNameComparer : IEqualityComparer<IDbTableIndex>
    {
        public bool Equals(IDbTableIndex x, IDbTableIndex y)
        {
            if (x != null && y != null && x.Name != null && x.Name.Equals(y.Name))
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(IDbTableIndex obj)
        {
            if (string.IsNullOrWhiteSpace(obj.Name))
            {
                throw new ArgumentException($"property obj.{nameof(IDbTableIndex.Name)} (i.e. the name of the index) is empty, null or whitespace");
            }
            return obj.Name.GetHashCode();
        }
    }
}
