/*
 * Helpers for the file data designer. The first maps a file field kind to the data model's entity
 * kind. The other two turn an AdvancedOption into a Base64 string holding its binary-formatted
 * form and back again. Deserialization only admits types whose assembly and type names pass the
 * binder's name checks; any other type name makes it throw.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Files;
using SelleZo.Sequence.Files.Data;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    internal static class FieldTypeKindConverter
    {
        /// <summary>
        /// Each FieldTypeKind maps to one EntityTypeKind. Currency maps to Decimal, while Decimal
        /// maps to Double, the same as Double. Any kind not listed throws NotSupportedException.
        /// </summary>
        public static EntityTypeKind GetTypeKind(FieldTypeKind fieldType)
        {
            switch (fieldType)
            {
                case FieldTypeKind.Bool:
                    return EntityTypeKind.Boolean;
                case FieldTypeKind.Currency:
                    return EntityTypeKind.Decimal;
                case FieldTypeKind.Decimal:
                    return EntityTypeKind.Double;
                case FieldTypeKind.Date:
                    return EntityTypeKind.Date;
                case FieldTypeKind.DateTime:
                    return EntityTypeKind.DateTime;
                case FieldTypeKind.File:
                    return EntityTypeKind.Binary;
                case FieldTypeKind.Double:
                    return EntityTypeKind.Double;
                case FieldTypeKind.Guid:
                    return EntityTypeKind.Guid;
                case FieldTypeKind.Int16:
                    return EntityTypeKind.Int16;
                case FieldTypeKind.Int32:
                    return EntityTypeKind.Int32;
                case FieldTypeKind.Int64:
                    return EntityTypeKind.Int64;
                case FieldTypeKind.String:
                    return EntityTypeKind.String;
                case FieldTypeKind.Unknown:
                    return EntityTypeKind.Unknown;
                case FieldTypeKind.Time:
                    return EntityTypeKind.Time;
                default:
                    throw new NotSupportedException(string.Format("fieldType.{0} is not supported.", fieldType));
            }
        }

        /// <summary>
        /// A null option gives an empty string rather than an exception. DeserializeConverter turns
        /// an empty string back into null, so null makes the round trip.
        /// </summary>
        public static string SerializeConverter(AdvancedOption option)
        {
            var result = string.Empty;

            if (option != null)
            {
                using (var stream = new MemoryStream())
                {
                    var serializer = new BinaryFormatter();
                    serializer.Serialize(stream, option);
                    stream.Flush();
                    stream.Position = 0;
                    result = Convert.ToBase64String(stream.ToArray());
                }
            }

            return result;
        }

        /// <summary>
        /// Null, empty or whitespace input returns null. Input that is not valid Base64 makes
        /// Convert.FromBase64String throw FormatException.
        /// </summary>
        public static AdvancedOption DeserializeConverter(string option)
        {
            AdvancedOption result = null;

            if (!string.IsNullOrWhiteSpace(option))
            {
                var byteOption = Convert.FromBase64String(option);
                using (var stream = new MemoryStream(byteOption))
                {
                    var serializer = new BinaryFormatter();
                    // The binder is consulted for each type named in the stream, before that type
                    // is created.
                    serializer.Binder = new AdvancedOptionBinder();
                    result = (AdvancedOption)serializer.Deserialize(stream);
                }
            }

            return result;
        }

        /// <summary>
        /// Rejects a type by throwing SerializationException. It accepts types from assemblies
        /// whose name starts with the prefix checked below, plus mscorlib types in
        /// System.Globalization or of Nullable`1.
        /// </summary>
        private sealed class AdvancedOptionBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Both prefix tests ignore case on the assembly name. The type-name tests are
                // case-sensitive.
                var isProductType = assemblyName != null
                                    && assemblyName.StartsWith("SelleZo.", StringComparison.OrdinalIgnoreCase);
                var isCoreType = assemblyName != null && typeName != null
                                 && assemblyName.StartsWith("mscorlib,", StringComparison.OrdinalIgnoreCase)
                                 && (typeName.StartsWith("System.Globalization.", StringComparison.Ordinal)
                                     || typeName.StartsWith("System.Nullable`1", StringComparison.Ordinal));

                if (!isProductType && !isCoreType)
                {
                    throw new SerializationException(string.Format("Type {0} is not allowed.", typeName));
                }

                // Returning null for an accepted type lets the formatter resolve it with its
                // default binding, so this binder only filters and never redirects.
                return null;
            }
        }
    }
}
