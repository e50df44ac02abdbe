using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Treats two fields as equal when their names match ignoring case and their types match; sizes
    /// are compared only when both are set.
    /// </summary>
    internal sealed class DbDataFieldNameAndTypeComparer : IEqualityComparer<IDbDataField>
    {
        #region IEqualityComparer<DbField> Members

        public bool Equals(IDbDataField x, IDbDataField y)
        {
            // When either size is null the sizes are ignored, so "Name" String 50 equals "name"
            // String with no size.
            if (x.DbFieldSize != null && y.DbFieldSize != null)
            {
                return (string.Compare(x.DbFieldName, y.DbFieldName, true) == 0 &&
                    x.DbFieldType == y.DbFieldType &&
                    x.DbFieldSize == y.DbFieldSize);
            }
            else
            {
                return (string.Compare(x.DbFieldName, y.DbFieldName, true) == 0 &&
                    x.DbFieldType == y.DbFieldType);
            }
        }

        public int GetHashCode(IDbDataField obj)
        {
            // The hash leaves out the size because Equals may ignore it; "Name"+String+50 and
            // "Name"+String+null hash the same since Equals returns true for them.
            return
                (obj.DbFieldName.ToLower() + obj.DbFieldType.ToString()).GetHashCode();
        }

        #endregion

    }
}
