/*
 * Extension methods that read a named property from a custom type descriptor record, returning
 * null or the type's default when the property is absent or holds no value.
 */
using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Studio.Utility
{
    internal static class CustomTypeDescriptorUtil
    {
        internal static object GetValue(this ICustomTypeDescriptor record, string name)
        {
            // The search ignores case, so "name" finds a property called "Name".
            var descriptor = record.GetProperties().Find(name, true);
            if (descriptor == null)
            {
                return null;
            }

            return descriptor.GetValue(record);
        }

        internal static T GetValue<T>(this ICustomTypeDescriptor record, string name)
        {
            var value = GetValue(record, name);

            if (value == null || Convert.IsDBNull(value))
            {
                return default(T);
            }

            var dataType = typeof(T);


            // No conversion is attempted: a boxed long requested as int throws
            // InvalidCastException.
            if (value.GetType() != dataType && !dataType.IsAssignableFrom(value.GetType()))
            {
                throw new InvalidCastException();
            }

            return (T)value;
        }
    }
}
