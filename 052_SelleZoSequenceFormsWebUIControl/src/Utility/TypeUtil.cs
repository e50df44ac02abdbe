using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>This part's own copy of the type helpers it calls.</summary>
    internal static class TypeUtil
    {
        /// <summary>Whether the type (or the type a Nullable wraps) is one of the numeric primitives or decimal.</summary>
        internal static bool IsNumeric(Type type)
        {
            if (type == null)
            {
                return false;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return !type.IsEnum;
                default:
                    return false;
            }
        }
    }
}
