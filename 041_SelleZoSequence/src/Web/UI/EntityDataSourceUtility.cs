/*
 * Moves values between web data-source dictionaries and entity objects for EntityDataSource.
 * Inputs are turned into a new object by creating an instance of the query's element type and
 * setting each matching member after converting string values. Failures for single members are
 * gathered by member name and raised together as one validation exception. Related helpers copy
 * updatable values and attachments onto an existing object, pick the one set of original values
 * whose keys match, and merge parameter values into a destination dictionary after converting each
 * by its parameter's DbType or TypeCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    internal static class EntityDataSourceUtility
    {
        #region ... Internal Members ...

        /// <summary>
        /// Data-table types get an EntityDataRow bound to the type; any other type needs a public
        /// parameterless constructor, or Activator.CreateInstance throws MissingMethodException.
        /// </summary>
        internal static object CreateDataObject(EntityType dataObjectType)
        {
            if (dataObjectType.IsDataTable)
                return new EntityDataRow(dataObjectType);

            return Activator.CreateInstance(dataObjectType.ClrType);
        }

        /// <summary>
        /// Builds the object from the inputs first, so the attachment key members already hold the
        /// posted values when they are read below. Attachments are then looked up by those keys.
        /// </summary>
        internal static object BuildNewDataObject(EntityQuery queryType, IDictionary inputParameters, IDictionary attachments)
        {
            object newDataObject = BuildDataObject(queryType, inputParameters);
            // Set Attachments
            foreach (EntityProperty member in queryType.ElementType.Members)
            {
                if (member.IsUpdatable && member.TypeKind == EntityTypeKind.Attachment)
                {
                    object attachmentObject = null;
                    // Only the first key member of the association is read, and its value must be
                    // a Guid or null; any other type makes the unboxing cast throw
                    // InvalidCastException.
                    object attachmentKeyValue = member.Association.KeyMembers[0].ClrMember.GetValue(newDataObject);
                    var attachId = attachmentKeyValue != null ? (Guid)attachmentKeyValue : Guid.Empty;

                    // A null key, Guid.Empty, a null attachments map or a null lookup result all
                    // leave the attachment member as the build left it.
                    if (attachments != null && attachId != Guid.Empty)
                        attachmentObject = attachments[attachId];
                    
                    if (attachmentObject != null)
                        member.ClrMember.SetValue(newDataObject, attachmentObject);
                }
            }

            return newDataObject;
        }

        /// <summary>
        /// Sets each of the specified values on a newly created data object of the query's element type.
        /// </summary>
        /// <param name="queryType">The query type.</param>
        /// <param name="inputParameters">The values to be set on the data object instance.</param>
        /// <returns>Data object of the specified type whose properties are set using the specified input parameter values.</returns>
        internal static object BuildDataObject(EntityQuery queryType, IDictionary inputParameters)
        {
            EntityType elementType = queryType.ElementType;
            object dataObject = CreateDataObject(elementType);

            Dictionary<string, Exception> setterExceptions = null;
            // Both the input dictionary and each key are used as given; a null inputParameters
            // makes the foreach throw.
            foreach (DictionaryEntry inputParameter in inputParameters)
            {
                string parameterName = (inputParameter.Key == null) ? String.Empty : inputParameter.Key.ToString();

                // Check to see if the parameter was actually a member of the query element type.

                EntityProperty member = elementType.GetMember(parameterName);
                // Keys that name no member, or that name a system member, are skipped without
                // error.
                if ((member != null) && !member.IsSystem)
                {
                    try
                    {
                        // Attempt to convert the value to the member's type since the input parameters
                        // could have come via the web as strings.

                        object dataObjectValue = BuildObjectValue(inputParameter.Value, member.ClrType, parameterName);

                        // Set the value.

                        member.ClrMember.SetValue(dataObject, dataObjectValue);
                    }
                    catch (Exception e)
                    {
                        // Failures are collected rather than thrown at once, so that one exception
                        // reports every bad field. The map is created lazily and keyed
                        // case-insensitively, so a second failure for the same member replaces the
                        // first.
                        if (setterExceptions == null)
                        {
                            setterExceptions = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
                        }

                        setterExceptions[member.Name] = e;
                    }
                }
            }

            if (setterExceptions != null)
            {
                // Thrown only after every input has been tried; the partly filled object is
                // dropped.
                throw GetDataSourceValidationException(queryType.Name.LocalName, setterExceptions);
            }

            return dataObject;
        }

        /// <summary>
        /// Null values and values already of the destination type pass through unchanged. Otherwise
        /// Nullable&lt;T&gt; is unwrapped to T and a by-ref type to its element type before
        /// conversion. For example, "42" bound for int? converts with the int converter to a boxed
        /// 42, whose type matches int, so it is returned.
        /// </summary>
        static object BuildObjectValue(object value, Type destinationType, string paramName)
        {
            if (value != null && !destinationType.IsInstanceOfType(value))
            {
                Type valueType = destinationType;
                bool convertedNullable = false;
                if (destinationType.IsGenericType && destinationType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    valueType = destinationType.GetGenericArguments()[0];
                    convertedNullable = true;
                }
                else if (destinationType.IsByRef)
                {
                    valueType = destinationType.GetElementType();
                }
                value = EntityDataSourceUtility.ConvertType(value, valueType, paramName);
                // Only strings are converted by ConvertType, so a non-string such as a long bound
                // for int? comes back as a long; the type check then rejects it. A mismatched
                // non-string for a non-nullable type is handed on unchanged, and any failure comes
                // from the setter.
                if (convertedNullable)
                {
                    Type convertedType = value.GetType();
                    if (valueType != convertedType)
                    {
                        throw ThrowUtilEx.EntityDataSourceCannotConvertValueOfParameterFromNullable(paramName, convertedType, destinationType);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Copies the updatable property values, and the matching attachments, from the new data object
        /// to the old data object.
        /// </summary>
        /// <param name="entityType">The entity type of the data objects.</param>
        /// <param name="oldDataObject">The data object whose properties are set.</param>
        /// <param name="newDataObject">The new data object.</param>
        /// <param name="attachments">The attachments keyed by their identifiers.</param>
        /// <returns>A collection of exceptions keyed off of the data object property names.</returns>
        internal static Dictionary<string, Exception> SetDataObjectProperties(EntityType entityType, object oldDataObject, object newDataObject, IDictionary attachments)
        {
            // Returns null, not an empty map, when every set succeeds, so callers must check for
            // null before use.
            Dictionary<string, Exception> setterExceptions = null;

            foreach (EntityProperty member in entityType.Members)
            {
                // Plain updatable members are copied. Association members are skipped unless they
                // are attachments, which are resolved from the attachments map instead.
                if (member.IsUpdatable && (!member.IsAssociation || member.TypeKind == EntityTypeKind.Attachment))
                {
                    object newValue = null;
                    if (member.TypeKind == EntityTypeKind.Attachment)
                    {
                        // This Guid cast sits outside the try below, so a non-Guid key value
                        // throws straight out instead of being collected.
                        object attachmentKeyValue = member.Association.KeyMembers[0].ClrMember.GetValue(newDataObject);
                        var attachId = attachmentKeyValue != null ? (Guid)attachmentKeyValue : Guid.Empty;

                        if (attachments != null && attachId != Guid.Empty)
                            newValue = attachments[attachId];

                        // A missing attachment keeps the old object's current value. Plain members
                        // are copied even when null, so a null in the new object does overwrite.
                        if (newValue == null)
                            continue;
                    }
                    else
                    {
                        newValue = member.ClrMember.GetValue(newDataObject);
                    }

                    try
                    {
                        member.ClrMember.SetValue(oldDataObject, newValue);
                    }
                    catch (Exception e)
                    {
                        if (setterExceptions == null)
                        {
                            setterExceptions = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
                        }

                        setterExceptions[member.Name] = e;
                    }
                }
            }

            return setterExceptions;
        }

        /// <summary>
        /// Each entry in originalValues holds an ArrayList of candidate values, one per row index.
        /// An index survives only while every key found in originalValues has a matching value at
        /// that index, and exactly one index must survive. For example, keys {Id=7} and originals
        /// {Id=[5,7], Name=["a","b"]} give candidates [false,true], index 1, and the result {Id=7,
        /// Name="b"}. A null originalValues returns null.
        /// </summary>
        internal static IDictionary GetOriginalValues(IDictionary originalValues, IDictionary keys)
        {
            if (originalValues != null)
            {
                // Match values that don't match the logic of ConflictDetection.
                // This only works if there is only one property that matches.
                List<bool> candidateProperties = new List<bool>();
                foreach (DictionaryEntry key in keys)
                {
                    string propName = (string)key.Key;
                    if (originalValues.Contains(propName))
                    {
                        object value = key.Value;
                        ArrayList list = (ArrayList)originalValues[propName];
                        for (int i = 0; i < list.Count; i++)
                        {
                            // A later key whose list is longer than those seen so far adds new
                            // candidate indexes that are judged by that key alone.
                            if (candidateProperties.Count <= i)
                            {
                                candidateProperties.Add(OriginalValueMatches(list[i], value));
                            }
                            else if (candidateProperties[i])
                            {
                                candidateProperties[i] = OriginalValueMatches(list[i], value);
                            }
                        }
                    }
                }

                int matchingIndex = candidateProperties.IndexOf(true);
                // Zero survivors, which includes having no key present in originalValues, or more
                // than one survivor, throws.
                if ((matchingIndex < 0) || (candidateProperties.IndexOf(true, matchingIndex + 1) >= 0))
                {
                    throw ThrowUtilEx.EntityDataSourceOriginalValuesNotFound();
                }

                Dictionary<string, object> resultDictionary = new Dictionary<string, object>(originalValues.Count, StringComparer.OrdinalIgnoreCase);
                foreach (DictionaryEntry originalValue in originalValues)
                {
                    ArrayList list = (ArrayList)originalValue.Value;
                    // Every property's list must reach matchingIndex. Because the comparer ignores
                    // case, two names differing only in case make Add throw ArgumentException.
                    resultDictionary.Add((string)originalValue.Key, list[matchingIndex]);
                }

                return resultDictionary;
            }

            return null;
        }

        /// <summary>
        /// The map must be non-empty, or First throws. Both callers add an entry when they create
        /// the map, so it always holds at least one exception.
        /// </summary>
        internal static EntityDataSourceValidationException GetDataSourceValidationException(string queryName, Dictionary<string, Exception> exceptions)
        {
            // Use the first exception message because we need something (calling GetBaseException()
            // will always return null here because we're just creating an instance of the exception
            // and it isn't thrown):
            return new EntityDataSourceValidationException(
                String.Format(CultureInfo.InvariantCulture, "Failed to set one or more properties on query {0}.  {1}", queryName, exceptions.Values.First().Message),
                exceptions);
        }

        internal static void MergeDictionaries(string queryName, ParameterCollection referenceValues, IDictionary source, IDictionary destination)
        {
            MergeDictionaries(queryName, referenceValues, source, destination, null);
        }

        /// <summary>
        /// Each source entry's reference parameter is found by a linear case-insensitive scan,
        /// taking the first match. Values with no matching parameter are copied as they are. When
        /// conversion fails, the unconverted value is still written and the error is recorded. So
        /// the destination, and the copy if one is given, are already changed when the exception is
        /// thrown after the loop.
        /// </summary>
        internal static void MergeDictionaries(string queryName, ParameterCollection reference, IDictionary source, IDictionary destination, IDictionary destinationCopy)
        {
            if (source != null)
            {
                Dictionary<string, Exception> setterExceptions = null;
                foreach (DictionaryEntry prop in source)
                {
                    // First find the corresponding reference parameter.
                    // Don't use a dictionary here since it'll copy all of the values, and 
                    // we'll potentially be making modifications.

                    object value = prop.Value;
                    Parameter refParameter = null;
                    string propName = (string)prop.Key;
                    foreach (Parameter parameter in reference)
                    {
                        if (String.Equals(parameter.Name, propName, StringComparison.OrdinalIgnoreCase))
                        {
                            refParameter = parameter;
                            break;
                        }
                    }

                    // Attempt to change the object's type based on the information through the parameter object.

                    if (refParameter != null)
                    {
                        try
                        {
                            // Passing true lets values of a nullable type skip conversion in the
                            // typed overloads below.
                            value = GetParameterValue(refParameter, value, true);
                        }
                        catch (Exception e)
                        {
                            if (setterExceptions == null)
                            {
                                setterExceptions = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
                            }

                            setterExceptions[refParameter.Name] = e;
                        }
                    }

                    // Set the property on the destination and, if given, try to do the same
                    // for the destination copy.

                    destination[propName] = value;
                    if (destinationCopy != null)
                    {
                        destinationCopy[propName] = value;
                    }
                }

                if (setterExceptions != null)
                {
                    throw GetDataSourceValidationException(queryName, setterExceptions);
                }
            }
        }

        /// <summary>
        /// The untyped sequence is turned into a List of its element type, as found by TypeUtil,
        /// through Enumerable.ToList closed by reflection. The result therefore holds typed items
        /// rather than objects.
        /// </summary>
        internal static IList ToList(IEnumerable query)
        {
            return (IList)typeof(Enumerable)
                .GetMethod("ToList")
                .MakeGenericMethod(TypeUtil.GetEnumerableElementType(query.GetType()))
                .Invoke(null, new object[] { query });
        }

        /// <summary>
        /// Copies into a case-insensitive map, so keys differing only in case collapse to the last
        /// one. Each key must be a string, or the cast throws.
        /// </summary>
        internal static IDictionary<string, object> GetParameterValues(IOrderedDictionary parameters)
        {
            Dictionary<string, object> parameterValues = new Dictionary<string, object>(parameters.Count, StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry parameter in parameters)
            {
                parameterValues[(string)parameter.Key] = parameter.Value;
            }

            return parameterValues;
        }

        #endregion ...

        #region ... Private Members ...

        /// <summary>
        /// DbType.Object routes conversion through the parameter's TypeCode. Any other DbType is
        /// used directly, and setting a TypeCode as well is rejected.
        /// </summary>
        private static object GetParameterValue(Parameter parameter, object value, bool ignoreNullableTypeChanges)
        {
            DbType dbType = parameter.DbType;
            if (dbType == DbType.Object)
            {
                return GetParameterValue(value, parameter.DefaultValue, parameter.Type, parameter.ConvertEmptyStringToNull, ignoreNullableTypeChanges);
            }

            if (parameter.Type != TypeCode.Empty)
            {
                throw ThrowUtilEx.EntityDataSourceParameterTypeNotSupported(parameter.Name);
            }

            return GetParameterValue(value, parameter.DefaultValue, dbType, parameter.ConvertEmptyStringToNull, ignoreNullableTypeChanges);
        }

        /// <summary>
        /// DbTypes other than DateTimeOffset, Time and Guid are mapped to a TypeCode and handled by
        /// the TypeCode overload. These three are parsed here from the value's string form, and
        /// parse errors propagate to the caller.
        /// </summary>
        private static object GetParameterValue(object value, string defaultValue, DbType dbType, bool convertEmptyStringToNull, bool ignoreNullableTypeChanges)
        {
            if (dbType != DbType.DateTimeOffset &&
                dbType != DbType.Time &&
                dbType != DbType.Guid)
            {
                TypeCode typeCode = Parameter.ConvertDbTypeToTypeCode(dbType);
                return GetParameterValue(value, defaultValue, typeCode, convertEmptyStringToNull, ignoreNullableTypeChanges);
            }

            value = HandleParameterNullValue(value, defaultValue, convertEmptyStringToNull);
            if (value == null)
            {
                return null;
            }

            if (ignoreNullableTypeChanges == true && TypeUtil.IsNullableType(value.GetType()))
            {
                return value;
            }

            if (dbType == DbType.DateTimeOffset)
            {
                if (value is DateTimeOffset)
                {
                    return value;
                }
                // Parsed with the current culture, so the accepted date format follows the
                // request's culture.
                return DateTimeOffset.Parse(value.ToString(), CultureInfo.CurrentCulture);
            }
            else if (dbType == DbType.Time)
            {
                if (value is TimeSpan)
                {
                    return value;
                }
                return TimeSpan.Parse(value.ToString());
            }
            else if (dbType == DbType.Guid)
            {
                if (value is Guid)
                {
                    return value;
                }
                return new Guid(value.ToString());
            }
            return null;
        }

        /// <summary>
        /// TypeCode.DBNull always yields DBNull.Value, whatever the input. Object and Empty return
        /// the value after null handling only. Anything else goes through Convert.ChangeType with
        /// the current culture, so "12" with Int32 becomes 12, while "abc" throws FormatException
        /// to the caller.
        /// </summary>
        private static object GetParameterValue(object value, string defaultValue, TypeCode type, bool convertEmptyStringToNull, bool ignoreNullableTypeChanges)
        {
            if (type == TypeCode.DBNull)
            {
                return DBNull.Value;
            }

            value = HandleParameterNullValue(value, defaultValue, convertEmptyStringToNull);
            if (value == null)
            {
                return null;
            }

            if (type == TypeCode.Object || type == TypeCode.Empty)
            {
                return value;
            }

            if (ignoreNullableTypeChanges == true && TypeUtil.IsNullableType(value.GetType()))
            {
                return value;
            }

            return value = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// With convertEmptyStringToNull, "" becomes null, and an empty default also counts as no
        /// default. A null value then takes the default, if any. For example, "" with default "0"
        /// gives the string "0". With the flag off, "" is kept as it is.
        /// </summary>
        private static object HandleParameterNullValue(object value, string defaultValue, bool convertEmptyStringToNull)
        {
            if (convertEmptyStringToNull)
            {
                string stringValue = value as string;
                if (stringValue != null && stringValue.Length == 0)
                {
                    value = null;
                }
            }

            if (value == null)
            {
                if (convertEmptyStringToNull && String.IsNullOrEmpty(defaultValue))
                {
                    defaultValue = null;
                }

                if (defaultValue == null)
                {
                    return null;
                }
                value = defaultValue;
            }

            return value;
        }

        private static bool OriginalValueMatches(object originalValue, object value)
        {
            // Two enumerables are compared by content, so byte arrays with the same bytes match.
            // Otherwise Equals is used, which requires originalValue to be non-null.
            IEnumerable originalEnumerable = originalValue as IEnumerable;
            IEnumerable valueEnumerable = value as IEnumerable;

            if (originalEnumerable != null && valueEnumerable != null)
            {
                return EnumerableContentEquals(originalEnumerable, valueEnumerable);
            }

            return originalValue.Equals(value);
        }

        /// <summary>
        /// Walks both sequences in step. A null item matches only a null, and the sequences must
        /// have the same length, so [1,2] against [1,2,3] is false.
        /// </summary>
        private static bool EnumerableContentEquals(IEnumerable enumerableA, IEnumerable enumerableB)
        {
            IEnumerator enumeratorA = enumerableA.GetEnumerator();
            IEnumerator enumeratorB = enumerableB.GetEnumerator();
            while (enumeratorA.MoveNext())
            {
                // enumerableA has more items than enumerableB
                if (!enumeratorB.MoveNext())
                {
                    return false;
                }

                // differing items
                object itemA = enumeratorA.Current;
                object itemB = enumeratorB.Current;
                if (itemA == null)
                {
                    if (itemB != null)
                    {
                        return false;
                    }
                }
                else if (!itemA.Equals(itemB))
                {
                    return false;
                }
            }

            // enumerableB has more items than enumerableA
            if (enumeratorB.MoveNext())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only strings are converted, through the TypeDescriptor converter of the target type;
        /// other values return as they are. A type with no specific converter gets the base
        /// TypeConverter, which rejects strings with NotSupportedException, so that case ends in
        /// the same conversion error. Exceptions other than the two caught here propagate
        /// unchanged.
        /// </summary>
        private static object ConvertType(object value, Type type, string paramName)
        {
            string stringValue = value as String;
            if (stringValue != null)
            {
                TypeConverter diffTypeConverter = TypeDescriptor.GetConverter(type);
                if (diffTypeConverter != null)
                {
                    // If parsing a string value and the runtime type is different and
                    // has a TypeConverter, attempt to convert it.
                    try
                    {
                        value = diffTypeConverter.ConvertFromString(stringValue);
                    }
                    catch (NotSupportedException)
                    {
                        throw ThrowUtilEx.EntityDataSourceCannotConvertValueParameter(paramName, typeof(String), type);
                    }
                    catch (FormatException)
                    {
                        throw ThrowUtilEx.EntityDataSourceCannotConvertValueParameter(paramName, typeof(String), type);
                    }
                }
            }

            return value;
        }

        #endregion ...
    } // End Class
} // End namespace
