/*
 * Converts between CLR types and DbType values in both directions. ToDbType runs through a chain
 * of type checks and falls back to DbType.Object. ToType switches on the DbType, falls back to
 * typeof(DBNull) and can wrap value types in Nullable<T>. The two directions are not exact
 * inverses, because several DbType values collapse onto one CLR type: after a round trip Date
 * becomes DateTime and AnsiString becomes String.
 */
using System;
using System.Collections;
using System.Data;

using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    public static class DbTypeConvertor
    {
        private static ArrayList dbTypeArrayList;

        static DbTypeConvertor()
        {
            dbTypeArrayList = new ArrayList();
        }

        /// <summary>
        /// Converts the specified type name to equivalent DbType.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>The enum <see cref="DbType"/> value.</returns>
        public static DbType ToDbType(string typeName)
        {
            Guard.ArgumentNotNullOrEmpty("typeName", typeName);

            // Type.GetType needs a name it can resolve, such as System.Int32 or an
            // assembly-qualified name; an unresolvable name yields null, which reaches the null
            // guard of the Type overload.
            return ToDbType(System.Type.GetType(typeName));
        }

        /// <summary>
        /// Converts from type to DbType.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The corresponding DbType.</returns>
        public static DbType ToDbType(this Type type)
        {
            Guard.ArgumentNotNull("type", type);

            // Every comparison below uses the type that GetNonNullableType returns, not the
            // argument itself.
            Type nonNullableType = TypeUtil.GetNonNullableType(type);
            // Any type that no branch matches keeps this value, for example char, object or a
            // custom class.
            DbType returnValue = DbType.Object;

            if (nonNullableType == typeof(System.SByte))
            {
                returnValue = DbType.SByte;
            }
            else if (nonNullableType == typeof(System.Int16))
            {
                returnValue = DbType.Int16;
            }
            else if (nonNullableType == typeof(System.Int32))
            {
                returnValue = DbType.Int32;
            }
            else if (nonNullableType == typeof(System.Int64))
            {
                returnValue = DbType.Int64;
            }
            else if (nonNullableType == typeof(System.Byte))
            {
                returnValue = DbType.Byte;
            }
            else if (nonNullableType == typeof(System.UInt16))
            {
                returnValue = DbType.UInt16;
            }
            else if (nonNullableType == typeof(System.UInt32))
            {
                returnValue = DbType.UInt32;
            }
            else if (nonNullableType == typeof(System.UInt64))
            {
                returnValue = DbType.UInt64;
            }
            else if (nonNullableType == typeof(System.Single))
            {
                returnValue = DbType.Single;
            }
            else if (nonNullableType == typeof(System.Double))
            {
                returnValue = DbType.Double;
            }
            else if (nonNullableType == typeof(System.Decimal))
            {
                returnValue = DbType.Decimal;
            }
            else if (nonNullableType == typeof(byte[]))
            {
                // Only byte[] is matched exactly; other array types fall through to DbType.Object.
                returnValue = DbType.Binary;
            }
            else if (nonNullableType == typeof(System.Guid))
            {
                returnValue = DbType.Guid;
            }
            else if (nonNullableType == typeof(System.String))
            {
                // Strings always map to DbType.String; ToDbType never yields AnsiString or the
                // fixed-length kinds.
                returnValue = DbType.String;
            }
            else if (nonNullableType == typeof(System.DateTime))
            {
                // DateTime maps to DbType.DateTime, so DateTime2 is never chosen here.
                returnValue = DbType.DateTime;
            }
            else if (nonNullableType == typeof(System.Boolean))
            {
                returnValue = DbType.Boolean;
            }
            else if (nonNullableType == typeof(System.DateTimeOffset))
            {
                returnValue = DbType.DateTimeOffset;
            }
            else if (nonNullableType == typeof(System.TimeSpan))
            {
                // TimeSpan maps to DbType.Time, and ToType maps Time back to TimeSpan, so this
                // pair survives a round trip.
                returnValue = DbType.Time;
            }
            else if (nonNullableType.IsEnum)
            {
                // Enums are 32-bit signed integers by default.
                return DbType.Int32;
            }

            return returnValue;
        }

        /// <summary>
        /// Convert from DbTpye to type.
        /// </summary>
        /// <param name="dbType">Type of the db.</param>
        public static Type ToType(DbType dbType)
        {
            // Without allowNull a value type comes back bare; for example DbType.Int32 gives
            // typeof(int).
            return ToType(dbType, false);
        }

        public static Type ToType(DbType dbType, bool allowNull)
        {
            // DbType values with no case, such as VarNumeric, return typeof(DBNull).
            Type returnValue = typeof(DBNull);

            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                // Xml is read as a plain string, as are all four text kinds.
                case DbType.Xml:
                    returnValue = typeof(string);
                    break;

                case DbType.UInt64:
                    returnValue = typeof(ulong);
                    break;
                case DbType.UInt32:
                    returnValue = typeof(uint);
                    break;
                case DbType.UInt16:
                    returnValue = typeof(ushort);
                    break;
                case DbType.Single:
                    returnValue = typeof(Single);
                    break;
                case DbType.SByte:
                    returnValue = typeof(sbyte);
                    break;
                // Object maps back to object, so ToType(ToDbType(typeof(char))) gives object
                // rather than char.
                case DbType.Object:
                    returnValue = typeof(object);
                    break;
                case DbType.Int64:
                    returnValue = typeof(Int64);
                    break;
                case DbType.Int32:
                    returnValue = typeof(Int32);
                    break;
                case DbType.Int16:
                    returnValue = typeof(Int16);
                    break;
                case DbType.Guid:
                    returnValue = typeof(Guid);
                    break;
                case DbType.Double:
                    returnValue = typeof(Double);
                    break;

                // Currency has no CLR type of its own and is read as Decimal.
                case DbType.Currency:
                case DbType.Decimal:
                    returnValue = typeof(Decimal);
                    break;
                case DbType.Date:
                case DbType.DateTime:
                // Date, DateTime and DateTime2 all become DateTime, so the difference between them
                // is lost.
                case DbType.DateTime2:
                    returnValue = typeof(DateTime);
                    break;
                case DbType.Time:
                    returnValue = typeof(TimeSpan);
                    break;
                case DbType.DateTimeOffset:
                    returnValue = typeof(DateTimeOffset);
                    break;

                case DbType.Byte:
                    returnValue = typeof(Byte);
                    break;
                case DbType.Boolean:
                    returnValue = typeof(Boolean);
                    break;
                case DbType.Binary:
                    returnValue = typeof(byte[]);
                    break;
            }

            // Only value types are wrapped: ToType(DbType.Int32, true) gives typeof(int?), while
            // string, byte[], object and the DBNull fallback come back unchanged.
            if (returnValue.IsValueType && allowNull)
            {
                returnValue = typeof(Nullable<>).MakeGenericType(returnValue);
            }

            return returnValue;
        }
    }
}
