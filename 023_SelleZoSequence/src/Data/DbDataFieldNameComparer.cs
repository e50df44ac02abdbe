/*
 * Treats two fields as equal when their names match ignoring case, and hashes the lower-cased name
 * so that equal names hash alike.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
    internal sealed class DbDataFieldNameComparer : IEqualityComparer<IDbDataField>
    {
        #region IEqualityComparer<DbField> Members

        public bool Equals(IDbDataField x, IDbDataField y)
        {
            return (string.Compare(x.DbFieldName, y.DbFieldName, true) == 0);
        }

        public int GetHashCode(IDbDataField obj)
        {
            return obj.DbFieldName.ToLower().GetHashCode();
        }

        #endregion

    }
}
