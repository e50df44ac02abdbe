using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Helpers of the designers: the attributes of a control's type (through its type descriptor,
    /// so attributes added at design time count) and setting a control's property through its
    /// property descriptor (so the design host sees the change).
    /// </summary>
    internal static class DesignTimeHelper
    {
        /// <summary>The attribute of the given kind on the component's type, or null.</summary>
        public static T GetAttribute<T>(object component) where T : Attribute
        {
            if (component == null)
            {
                return null;
            }
            return TypeDescriptor.GetAttributes(component)[typeof(T)] as T;
        }

        /// <summary>Every attribute of the given kind on the component's type (an attribute the type may carry many times).</summary>
        public static IList<T> GetAttributes<T>(object component) where T : Attribute
        {
            List<T> attributes = new List<T>();
            if (component != null)
            {
                foreach (Attribute attribute in component.GetType().GetCustomAttributes(typeof(T), true))
                {
                    attributes.Add((T)attribute);
                }
            }
            return attributes;
        }

        /// <summary>Sets the component's property of that name through its property descriptor.</summary>
        public static void SetPropertyValue(object component, string propertyName, object value)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(component)[propertyName];
            if (property == null)
            {
                throw new ArgumentException("The component has no property " + propertyName + ".", "propertyName");
            }
            property.SetValue(component, value);
        }
    }
}
