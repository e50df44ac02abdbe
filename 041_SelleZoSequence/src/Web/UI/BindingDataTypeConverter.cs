/*
 * Maps between the BindingDataType enumeration and CLR types in both directions, optionally
 * wrapping value types in Nullable. The mapping is many-to-one, so converting a kind to a type and
 * back does not always return the kind you started with.
 */
using System;
using System.Web;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	internal sealed class BindingDataTypeConverter
    {

        #region Static Methods

        internal static Type GetType(SourceBindingItem binding)
        {
            // Uses the source item's declared kind and its Nullable flag.
            return GetType(binding.DataType, binding.Nullable);
        }

        internal static Type GetType(BindingDataType bindingDataType)
        {
            // Several kinds share one CLR type: Char and String both give String, Date gives
            // DateTime and Currency gives Decimal. Any kind not listed, such as Object, falls back
            // to object.
            switch (bindingDataType)
            {
                case BindingDataType.Boolean:
                    return typeof(Boolean);
                case BindingDataType.Char:
                case BindingDataType.String:
                    return typeof(String);
                case BindingDataType.DateTime:
                case BindingDataType.Date:
                    return typeof(DateTime);
                case BindingDataType.Decimal:
                case BindingDataType.Currency:
                    return typeof(Decimal);
                case BindingDataType.Double:
                    return typeof(Double);
                case BindingDataType.Int16:
                    return typeof(Int16);
                case BindingDataType.Int32:
                    return typeof(Int32);
                case BindingDataType.Int64:
                    return typeof(Int64);
                case BindingDataType.UInt16:
                    return typeof(UInt16);
                case BindingDataType.UInt32:
                    return typeof(UInt32);
                case BindingDataType.UInt64:
                    return typeof(UInt64);
                case BindingDataType.SByte:
                    return typeof(SByte);
                case BindingDataType.Single:
                    return typeof(Single);
                case BindingDataType.Byte:
                    return typeof(Byte);
                case BindingDataType.Guid:
                    return typeof(Guid);
                case BindingDataType.Time:
                    return typeof(TimeSpan);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Only value types get wrapped. Int32 with nullable set gives Nullable&lt;Int32&gt;.
        /// String and the object fallback are returned unchanged even when nullable is set.
        /// </summary>
        internal static Type GetType(BindingDataType typeKind, Boolean nullable)
        {
            Type type = GetType(typeKind);

            if (type.IsValueType && nullable)
                type = typeof(Nullable<>).MakeGenericType(type);

            return type;
        }

        /// <summary>
        /// This is not an exact inverse of GetType. A Char type maps to Char here, but
        /// GetType(Char) gives String. Date and Currency are never returned.
        /// </summary>
        internal static BindingDataType FromType(Type type)
        {
            // Runs the type through TypeUtil first, so every check below sees the form that
            // TypeUtil returns.
            type = TypeUtil.GetNonNullableType(type);

            if (type == typeof(Boolean))
                return BindingDataType.Boolean;
            else if (type == typeof(Char))
                return BindingDataType.Char;
            else if (type == typeof(String))
                return BindingDataType.String;
            else if (type == typeof(DateTime))
                return BindingDataType.DateTime;
            else if (type == typeof(Decimal))
                return BindingDataType.Decimal;
            else if (type == typeof(Double))
                return BindingDataType.Double;
            else if (type == typeof(Int16))
                return BindingDataType.Int16;
            else if (type == typeof(Int32))
                return BindingDataType.Int32;
            else if (type == typeof(Int64))
                return BindingDataType.Int64;
            else if (type == typeof(UInt16))
                return BindingDataType.UInt16;
            else if (type == typeof(UInt32))
                return BindingDataType.UInt32;
            else if (type == typeof(UInt64))
                return BindingDataType.UInt64;
            else if (type == typeof(SByte))
                return BindingDataType.SByte;
            else if (type == typeof(Byte))
                return BindingDataType.Byte;
            else if (type == typeof(Single))
                return BindingDataType.Single;
            else if (type == typeof(Guid))
                return BindingDataType.Guid;
            else if (type == typeof(TimeSpan))
                return BindingDataType.Time;

            // Any type not matched exactly lands here, including enums, because an enum type is
            // never equal to its underlying integer type.
            return BindingDataType.Object;
        }

        #endregion
    }
}
