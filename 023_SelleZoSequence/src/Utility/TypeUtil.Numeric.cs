using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Type helpers the designer (part 039) calls: the CLR type of a TypeCode, and whether a type
    /// holds numbers, with or without a fractional part.
    /// </summary>
    internal static partial class TypeUtil
    {
        /// <summary>
        /// The CLR type of a TypeCode; null for Empty, and object for Object.
        /// </summary>
        internal static Type TypeCodeToType(TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Empty: return null;
                case TypeCode.Object: return typeof(object);
                case TypeCode.DBNull: return typeof(DBNull);
                case TypeCode.Boolean: return typeof(bool);
                case TypeCode.Char: return typeof(char);
                case TypeCode.SByte: return typeof(sbyte);
                case TypeCode.Byte: return typeof(byte);
                case TypeCode.Int16: return typeof(short);
                case TypeCode.UInt16: return typeof(ushort);
                case TypeCode.Int32: return typeof(int);
                case TypeCode.UInt32: return typeof(uint);
                case TypeCode.Int64: return typeof(long);
                case TypeCode.UInt64: return typeof(ulong);
                case TypeCode.Single: return typeof(float);
                case TypeCode.Double: return typeof(double);
                case TypeCode.Decimal: return typeof(decimal);
                case TypeCode.DateTime: return typeof(DateTime);
                case TypeCode.String: return typeof(string);
                default: throw new ArgumentOutOfRangeException("typeCode");
            }
        }

        /// <summary>
        /// True for the integer and floating point types and decimal, nullable or not (enums and
        /// char are no numbers here).
        /// </summary>
        internal static bool IsNumericType(Type type)
        {
            if (type == null)
                return false;
            type = GetNonNullableType(type);
            if (type.IsEnum)
                return false;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for the numeric types with a fractional part: float, double and decimal.
        /// </summary>
        internal static bool HasFloatingPoint(Type type)
        {
            if (type == null)
                return false;
            switch (Type.GetTypeCode(GetNonNullableType(type)))
            {
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
