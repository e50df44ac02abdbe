using System;
using System.Globalization;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Expressions
{
    /// <summary>
    /// The runtime functions the designer lists in its functions tree, grouped by their category
    /// (a key of this assembly's resources). The designer's functions tree lists them, and the
    /// table pages' LINQ filters call ToGuid on a column.
    /// </summary>
    public static class RuntimeFuncs
    {
        /// <summary>
        /// The Guid a value holds: a Guid as it is, Guid text in any of its formats, or the 16
        /// bytes of one; Guid.Empty for null and DBNull.
        /// </summary>
        [RsCategory("CmRuntimeFuncsConvertCategory")]
        public static Guid ToGuid(object value)
        {
            if (value == null || value is DBNull)
                return Guid.Empty;
            if (value is Guid)
                return (Guid)value;
            var bytes = value as byte[];
            if (bytes != null)
                return new Guid(bytes);
            return Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
