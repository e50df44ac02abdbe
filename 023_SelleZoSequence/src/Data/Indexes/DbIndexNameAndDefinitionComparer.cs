/*
 * Equality over index name and definition. Names are compared case-sensitively, and
 * IsIndexSameDefinition must also hold. The hash uses only the columns, and a null Columns list
 * throws ArgumentException. The manager uses this comparer to spot existing indexes whose
 * definition still matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Data.Indexes
{
    public class DbIndexNameAndDefinitionComparer : IEqualityComparer<IDbTableIndex>
    {
        public bool Equals(IDbTableIndex x, IDbTableIndex y)
        {
            if (x != null && y != null && x.Name.Equals(y.Name) && x.IsIndexSameDefinition(y))
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(IDbTableIndex obj)
        {
            if (obj.Columns == null)
            {
                throw new ArgumentException($"{nameof(obj)}'s {nameof(IDbTableIndex.Columns)} property is null");
            }
            return string.Join("", obj.Columns.Select(x => x.Name + x.ColumnOrdering.ToString()).ToArray()).GetHashCode();
        }
    }
}
