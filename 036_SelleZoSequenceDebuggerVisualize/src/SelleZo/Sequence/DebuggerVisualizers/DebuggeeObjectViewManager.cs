/*
 * Builds DebuggeeObjectView rows for a quick watch tree. Each row carries a slash-separated path,
 * a type name, display text and, for non-simple values, the object itself so it can be expanded.
 * GetMember makes the row for one value. GetMembers makes its child rows in three groups: the
 * enumerated items of a non-string collection, then the readable non-indexed public instance
 * properties, then the public instance fields. The properties and the fields are each sorted by
 * ordinal name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// Lists a debuggee object as quick watch rows: the object itself, then, level by level, the
    /// items of a collection ("[0]", "[1]", …) and its public properties and fields by name. A
    /// member whose reading throws shows the error as its value and is traced to the host's trace.
    /// </summary>
    public class DebuggeeObjectViewManager
    {
        /// <summary>
        /// May be null; it is used only to trace getter errors.
        /// </summary>
        private readonly WebVisualizerHost host;

        public DebuggeeObjectViewManager(WebVisualizerHost host)
        {
            this.host = host;
        }

        public DebuggeeObjectView GetMember(object value, string path, string name)
        {
            // A null value gets a null type, which TypeName shows as an empty string, and the
            // row's text reads "null".
            return CreateView(name, path, value == null ? null : value.GetType(), value);
        }

        public IEnumerable<DebuggeeObjectView> GetMembers(object value, string path)
        {
            List<DebuggeeObjectView> members = new List<DebuggeeObjectView>();
            if (value == null)
                return members;

            IEnumerable items = value as IEnumerable;
            // Strings are enumerable but are shown as values. A collection still gets its
            // properties listed after its items, e.g. a List's Capacity and Count.
            if (items != null && !(value is string))
            {
                int index = 0;
                foreach (object item in items)
                {
                    string name = "[" + index.ToString(CultureInfo.InvariantCulture) + "]";
                    // For example, the second item under path "root" gets name "[1]" and path
                    // "root/[1]". A null item is typed as object.
                    members.Add(CreateView(name, path + "/" + name, item == null ? typeof(object) : item.GetType(), item));
                    index++;
                }
            }

            Type type = value.GetType();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).OrderBy(p => p.Name, StringComparer.Ordinal))
            {
                object memberValue;
                try
                {
                    memberValue = property.GetValue(value, null);
                }
                catch (TargetInvocationException ex)
                {
                    members.Add(ErrorView(property.Name, path, property.PropertyType, ex.InnerException ?? ex));
                    continue;
                }
                members.Add(CreateView(property.Name, path + "/" + property.Name, property.PropertyType, memberValue));
            }

            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.Name, StringComparer.Ordinal))
            {
                members.Add(CreateView(field.Name, path + "/" + field.Name, field.FieldType, field.GetValue(value)));
            }

            return members;
        }

        private DebuggeeObjectView ErrorView(string name, string path, Type type, Exception error)
        {
            if (host != null && host.Trace != null)
            {
                host.Trace.TraceError(error);
            }
            // Error rows hold no value and are never expandable, and the message is shown in
            // braces.
            return new DebuggeeObjectView(name, path + "/" + name, TypeName(type), "{" + error.Message + "}", null, false);
        }

        private static DebuggeeObjectView CreateView(string name, string path, Type declaredType, object value)
        {
            // The runtime type wins over the declared one, so a property declared as object that
            // holds an int shows System.Int32.
            Type type = value == null ? declaredType : value.GetType();
            return new DebuggeeObjectView(name, path, TypeName(type), FormatValue(value), value, value != null && !IsSimple(value.GetType()));
        }

        private static string TypeName(Type type)
        {
            // FullName can be null, for example for generic type parameters, so Name is the
            // fallback.
            return type == null ? string.Empty : type.FullName ?? type.Name;
        }

        private static bool IsSimple(Type type)
        {
            // Values of these types are shown as text and are never expanded.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        private static string FormatValue(object value)
        {
            // Strings are quoted, simple values use the invariant culture (1.5 shows "1.5" in any
            // locale), and anything else is its ToString in braces, e.g. "{System.Object}".
            if (value == null)
                return "null";
            if (value is string)
                return "\"" + value + "\"";
            if (IsSimple(value.GetType()))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return "{" + value + "}";
        }
    }
}
