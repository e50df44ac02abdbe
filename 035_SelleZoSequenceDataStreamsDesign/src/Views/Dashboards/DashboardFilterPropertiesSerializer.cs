/*
 * Turns FilterProperties into Base64 text of BinaryFormatter output, and turns that text back into
 * an object. A null object becomes an empty string, and empty or whitespace text becomes null.
 * Reading uses a binder that accepts only a listed set of assemblies and type names and throws for
 * anything else. CreateFilterPropertyOptions wraps a grid row's adapter in a new FilterProperties.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    using System;
    using SelleZo.Sequence.DataStreams.Design.Views.Dashboards;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// Dashboard Filter Properties Serializer
    /// </summary>
    internal static class DashboardFilterPropertiesSerializer
    {
        /// <summary>
        /// Converts te FilterProperty (object) to string
        /// </summary>
        /// <param name="filterProperty">Object that contain a editor filter properties</param>
        /// <returns>The serialized string, or an empty string when filterProperty is null</returns>
        public static string SerializeConverter(FilterProperties filterProperty)
        {

            string rawData = string.Empty;
            if (filterProperty != null)
            {
                using (MemoryStream serializerContainer = new MemoryStream())
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(serializerContainer, filterProperty);
                    serializerContainer.Flush();
                    serializerContainer.Position = 0;
                    // The stream's bytes are encoded as Base64 so the result can be kept as text.
                    rawData = Convert.ToBase64String(serializerContainer.ToArray());
                }
            }
            return rawData;
        }

        /// <summary>
        /// Converts te stirng to filter property (object)
        /// </summary>
        /// <param name="filterProperty">Serializer string to FilterProperty</param>
        /// <returns>Null when filterProperty is empty</returns>
        public static FilterProperties DeserializeConverter(string filterProperty)
        {
            FilterProperties properties = null;
            if (!string.IsNullOrWhiteSpace(filterProperty))
            {
                using (MemoryStream container = new MemoryStream(Convert.FromBase64String(filterProperty)))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder is consulted for each type named in the stream; a rejected type
                    // stops deserialization with a SerializationException.
                    formatter.Binder = new FilterPropertiesBinder();
                    properties = (FilterProperties)formatter.Deserialize(container);
                }
            }
            return properties;
        }

        /// <summary>
        /// Create a filter properties configured according with property dashboard filter.
        /// </summary>
        /// <param name="gridItem">dashboard filter.</param>
        /// <returns>Filter properties.</returns>
        internal static FilterProperties CreateFilterPropertyOptions(DashboardFilterGridItem gridItem)
        {
            // The new FilterProperties shares the row's adapter object rather than holding a copy
            // of it.
            return new FilterProperties { PropertiesAdapter = gridItem.PropertiesAdapter };
        }

        /// <summary>
        /// Restricts the types that may be read back to the application's own types and plain data types.
        /// </summary>
        private sealed class FilterPropertiesBinder : SerializationBinder
        {
            private static readonly string[] AllowedSystemTypes =
            {
                "System.Guid",
                "System.DateTime",
                "System.DateTimeOffset",
                "System.TimeSpan",
                "System.Decimal",
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Returning null leaves the formatter to resolve the accepted type itself. Null
                // names are treated as empty strings, which match no rule and are rejected.
                if (IsAllowed(assemblyName ?? string.Empty, typeName ?? string.Empty))
                {
                    return null;
                }

                throw new SerializationException(string.Format("Type \"{0}\" is not allowed in filter properties.", typeName));
            }

            private static bool IsAllowed(string assemblyName, string typeName)
            {
                // Any assembly whose name starts with "SelleZo." is accepted, whatever the type.
                if (assemblyName.StartsWith("SelleZo.", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (assemblyName.StartsWith("mscorlib", StringComparison.OrdinalIgnoreCase))
                {
                    // From mscorlib, collection types and Nullable of any type are accepted, plus
                    // the exact names in AllowedSystemTypes.
                    if (typeName.StartsWith("System.Collections.", StringComparison.Ordinal) || typeName.StartsWith("System.Nullable`1[", StringComparison.Ordinal))
                    {
                        return true;
                    }

                    return Array.IndexOf(AllowedSystemTypes, typeName) >= 0;
                }

                // The comma limits this rule to the assembly named exactly System, so
                // "System.Data, ..." is rejected; from System only specialized collection types
                // pass.
                if (assemblyName.StartsWith("System,", StringComparison.OrdinalIgnoreCase))
                {
                    return typeName.StartsWith("System.Collections.Specialized.", StringComparison.Ordinal);
                }

                return false;
            }
        }
    }
}
