/*
 * Translates between entity type kinds, ADO.NET DbType values, CLR types and nominal sizes through
 * fixed switch tables, throwing NotSupportedException for anything outside them. The mappings are
 * not inverses of each other. Several DbTypes collapse into one kind, and several kinds share
 * DbType.String or typeof(string), so converting there and back can change the value.
 * GetEntityTypeKind switches on the TypeCode of the type returned by TypeUtil.GetNonNullableType,
 * checking byte arrays, Guid and TimeSpan explicitly because they have no dedicated TypeCode.
 */
using System;
using System.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{   
    /// <summary>
    /// Provides methods that perform conversion between XSD data types and Entity types.
    /// </summary>
    public static class EntityTypeKindConverter
    {
        /// <summary>
        /// Gets the entity property type kind for a given .NET Framework DbType instance.
        /// </summary>
        /// <param name="dbType">The supported System.Data.DbType instance.</param>
        /// <returns>The corresponding entity type kind.</returns>
        public static EntityTypeKind GetTypeKind(DbType dbType)
        {
            switch (dbType)
            {
                // All four string DbTypes map to String, so fixed length and ANSI versus Unicode
                // are lost, and GetDbType sends every one of them back as DbType.String.
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return EntityTypeKind.String;

                case DbType.Boolean: return EntityTypeKind.Boolean;
                case DbType.Byte: return EntityTypeKind.Byte;
                // Currency keeps its own kind here, although GetType later maps it to decimal.
                case DbType.Currency: return EntityTypeKind.Currency;

                case DbType.Date: return EntityTypeKind.Date;
                // DateTime2 and DateTimeOffset both become DateTime, so extra precision and the
                // offset are not represented in the kind; passing the kind back through GetDbType
                // yields DbType.DateTime.
                case DbType.DateTime:
                case DbType.DateTime2: return EntityTypeKind.DateTime;
                case DbType.DateTimeOffset: return EntityTypeKind.DateTime;
                
                // VarNumeric joins Decimal, and GetDbType maps Decimal back only to
                // DbType.Decimal.
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return EntityTypeKind.Decimal;

                case DbType.Double: return EntityTypeKind.Double;
                case DbType.Guid: return EntityTypeKind.Guid;
                case DbType.Int16: return EntityTypeKind.Int16;
                case DbType.Int32: return EntityTypeKind.Int32;
                case DbType.Int64: return EntityTypeKind.Int64;
                case DbType.SByte: return EntityTypeKind.SByte;
                case DbType.Single: return EntityTypeKind.Single;
                case DbType.Time: return EntityTypeKind.Time;
                case DbType.UInt16: return EntityTypeKind.UInt16;
                case DbType.UInt32: return EntityTypeKind.UInt32;
                case DbType.UInt64: return EntityTypeKind.UInt64;

                case DbType.Binary: return EntityTypeKind.Binary;

                case DbType.Xml: return EntityTypeKind.Xml;

                // Any DbType not listed, such as DbType.Object, throws instead of guessing a kind.
                default:
                    throw new NotSupportedException(string.Format("DbType.{0} is not supported.", dbType));
            }
        }

        /// <summary>
        /// Gets the .NET Framework DbType instance for a given entity property type kind.
        /// </summary>
        /// <param name="typeKind">The supported entity type kind.</param>
        /// <returns>The corresponding DbType instance.</returns>
        public static DbType GetDbType(EntityTypeKind typeKind)
        {
            switch (typeKind)
	        {
		        // String always goes to the Unicode DbType.String, never to AnsiString.
		        case EntityTypeKind.String: return DbType.String;
		        case EntityTypeKind.Binary: return DbType.Binary;
		        case EntityTypeKind.Boolean: return DbType.Boolean;
		        // Char has no DbType of its own and is sent as String.
		        case EntityTypeKind.Char: return DbType.String;
		        case EntityTypeKind.SByte: return DbType.SByte;
		        case EntityTypeKind.Byte: return DbType.Byte;
		        case EntityTypeKind.Int16: return DbType.Int16;
		        case EntityTypeKind.UInt16: return DbType.UInt16;
		        case EntityTypeKind.Int32: return DbType.Int32;
		        case EntityTypeKind.UInt32: return DbType.UInt32;
		        case EntityTypeKind.Int64: return DbType.Int64;
		        case EntityTypeKind.UInt64: return DbType.UInt64;
		        case EntityTypeKind.Single: return DbType.Single;
		        case EntityTypeKind.Double: return DbType.Double;
		        case EntityTypeKind.Decimal: return DbType.Decimal;
                
		        case EntityTypeKind.Date: return DbType.Date;
		        case EntityTypeKind.DateTime: return DbType.DateTime;
		        case EntityTypeKind.Time: return DbType.Time;
                
		        case EntityTypeKind.Currency: return DbType.Currency;
                
		        // The text-like kinds are distinct only at the entity level. At the database they
		        // are all plain DbType.String, and their differing lengths come from GetSize
		        // instead.
		        case EntityTypeKind.PhoneNumber: return DbType.String;
		        case EntityTypeKind.MultilineText: return DbType.String;
		        case EntityTypeKind.EmailAddress: return DbType.String;
		        case EntityTypeKind.Password: return DbType.String;
		        case EntityTypeKind.Url: return DbType.String;
		        
		        case EntityTypeKind.Guid: return DbType.Guid;
		        case EntityTypeKind.Xml: return DbType.Xml;

                // A kind without a case here throws, so an EntityTypeKind added later needs its
                // own case here and in GetSize and GetType, or those calls fail.
                default: throw new NotSupportedException(string.Format("EntityPropertyTypeKind.{0} is not supported.", typeKind));
	        }
        }

        /// <summary>
        /// Gets the pseudo-size for a given entity property type kind. The actual format of the data can differ from the expected result.
        /// </summary>
        /// <param name="typeKind">The supported entity type kind.</param>
        /// <returns>The pseudo-size.</returns>
        public static int GetSize(EntityTypeKind typeKind)
        {
            // Sizes are nominal. Fixed-width numerics report their byte width (Int32 4, Int64 8,
            // Guid 16), text kinds report a default length, and -1 marks unbounded content such as
            // Binary, MultilineText and Xml.
            switch (typeKind)
            {
                case EntityTypeKind.String: return 255;
                case EntityTypeKind.Binary: return -1;
                case EntityTypeKind.Boolean: return 1;
                case EntityTypeKind.Char: return 1;
                case EntityTypeKind.SByte: return 1;
                case EntityTypeKind.Byte: return 1;
                case EntityTypeKind.Int16: return 2;
                case EntityTypeKind.UInt16: return 2;
                case EntityTypeKind.Int32: return 4;
                case EntityTypeKind.UInt32: return 4;
                case EntityTypeKind.Int64: return 8;
                case EntityTypeKind.UInt64: return 8;
                case EntityTypeKind.Single: return 4;
                case EntityTypeKind.Double: return 8;
                case EntityTypeKind.Decimal: return 18;

                // Date 3, DateTime 8 and Time 6 are fixed table values and need not match the CLR
                // DateTime or TimeSpan, each of which occupies 8 bytes.
                case EntityTypeKind.Date: return 3;
                case EntityTypeKind.DateTime: return 8;
                case EntityTypeKind.Time: return 6;

                case EntityTypeKind.Currency: return 8;
                
                case EntityTypeKind.PhoneNumber: return 100;
                case EntityTypeKind.MultilineText: return -1;
                case EntityTypeKind.EmailAddress: return 1000;
                case EntityTypeKind.Password: return 30;
                case EntityTypeKind.Url: return 4000;

                case EntityTypeKind.Guid: return 16;
                case EntityTypeKind.Xml: return -1;

                default: throw new NotSupportedException(string.Format("EntityPropertyTypeKind.{0} is not supported.", typeKind));
            }
        }

        /// <summary>
        /// Gets the .NET Framework Type instance for a given entity property type kind.
        /// </summary>
        /// <param name="typeKind">The supported entity type kind.</param>
        /// <returns>The corresponding Type instance.</returns>
        /// <remarks>
        /// This method does not resolve to Nullable types.
        /// </remarks>
        public static Type GetType(EntityTypeKind typeKind)
        {
			// Every text-like kind and Xml map to string, and Currency maps to decimal, so the CLR
			// type alone cannot recover the original kind; GetEntityTypeKind(typeof(string))
			// returns String.
			switch (typeKind)
			{
				case EntityTypeKind.String: 
                case EntityTypeKind.Char:
                case EntityTypeKind.PhoneNumber:
                case EntityTypeKind.MultilineText:
                case EntityTypeKind.EmailAddress:
                case EntityTypeKind.Password:
                case EntityTypeKind.Url:
                case EntityTypeKind.Xml:
					return typeof(string);

				case EntityTypeKind.Binary:
					return typeof(byte[]);

				case EntityTypeKind.Boolean:
					return typeof(Boolean);

				case EntityTypeKind.SByte:
					return typeof(SByte);

				case EntityTypeKind.Byte:
					return typeof(Byte);

				case EntityTypeKind.Int16:
					return typeof(Int16);

				case EntityTypeKind.UInt16:
					return typeof(UInt16);

				case EntityTypeKind.Int32:
					return typeof(Int32);

				case EntityTypeKind.UInt32:
					return typeof(UInt32);

				case EntityTypeKind.Int64:
					return typeof(Int64);

				case EntityTypeKind.UInt64:
					return typeof(UInt64);

				case EntityTypeKind.Single:
					return typeof(Single);

				case EntityTypeKind.Double:
					return typeof(Double);

				case EntityTypeKind.Decimal:
                case EntityTypeKind.Currency:
					return typeof(Decimal);

				// Date and DateTime share System.DateTime, and GetEntityTypeKind maps that back to
				// DateTime only.
				case EntityTypeKind.Date:
				case EntityTypeKind.DateTime:
					return typeof(DateTime);

				// Time maps to TimeSpan, which GetEntityTypeKind maps back to Time.
				case EntityTypeKind.Time:
					return typeof(TimeSpan);
				
				case EntityTypeKind.Guid:
					return typeof(Guid);

				default:
					throw new NotSupportedException(string.Format("EntityPropertyTypeKind.{0} is not supported.", typeKind));
			}
        }

        /// <summary>
        /// Gets the .NET Framework Type instance for a given entity property type kind, resolving to nullable types if required.
        /// </summary>
        /// <param name="typeKind">The supported entity type kind.</param>
        /// <param name="nullable">Indicates whether to resolve nullable types.</param>
        /// <returns>The corresponding Type instance.</returns>
        /// <remarks>
        /// This overload requires GetType(EntityPropertyTypeKind) to return a value-type.
        /// </remarks>
        public static Type GetType(EntityTypeKind typeKind, bool nullable)
        {
            // Only value types are wrapped. GetType(Int32, true) gives Nullable<int>, while String
            // and Binary stay string and byte[] because reference types already accept null.
            Type type = EntityTypeKindConverter.GetType(typeKind);            
            if (type.IsValueType && nullable)
            {
                type = typeof(Nullable<>).MakeGenericType(type);
            }
            return type;
        }

		
		public static EntityTypeKind GetEntityTypeKind(Type type)
		{
			// The switch works on the type returned by GetNonNullableType, while the error message
			// below names the type as it was passed in.
			Type t = TypeUtil.GetNonNullableType(type);
			// Enums are not special-cased: GetTypeCode reports their underlying integral code, so
			// an int-based enum yields Int32.
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.Boolean: return EntityTypeKind.Boolean;
				case TypeCode.Byte: return EntityTypeKind.Byte;
				case TypeCode.Char: return EntityTypeKind.Char;
				// TypeCode.DateTime always yields DateTime, never Date.
				case TypeCode.DateTime: return EntityTypeKind.DateTime;
				case TypeCode.Decimal: return EntityTypeKind.Decimal;
				case TypeCode.Int16: return EntityTypeKind.Int16;
				case TypeCode.Int32: return EntityTypeKind.Int32;
				case TypeCode.Int64: return EntityTypeKind.Int64;
				case TypeCode.UInt16: return EntityTypeKind.UInt16;
				case TypeCode.UInt32: return EntityTypeKind.UInt32;
				case TypeCode.UInt64: return EntityTypeKind.UInt64;
				case TypeCode.Single: return EntityTypeKind.Single;
				case TypeCode.String: return EntityTypeKind.String;
				case TypeCode.SByte: return EntityTypeKind.SByte;
				case TypeCode.Double: return EntityTypeKind.Double;
				// TypeCode.Object and any unlisted codes land here. byte[], Guid and TimeSpan are
				// matched by identity, and everything else, for example DateTimeOffset or object,
				// throws.
				default:
					if (t == typeof(byte[])) return EntityTypeKind.Binary;
					if (t == typeof(Guid)) return EntityTypeKind.Guid;
					if (t == typeof(TimeSpan)) return EntityTypeKind.Time;
					throw new NotSupportedException(string.Format("Type {0} is not supported.", type));
			}
		}
    }
}
