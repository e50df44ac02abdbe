/*
 * Keeps an editable list of attributes and answers lookups by type. Both lookups use
 * IsAssignableFrom, so asking for a base attribute type also matches its subclasses.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    internal sealed class ReflectedAttributeProvider : IReflectedAttributeProvider
    {
        private List<Attribute> attributes;

        internal ReflectedAttributeProvider(Attribute[] customAttributes)
        {
            // A null array gives an empty list, so later lookups return an empty array or null
            // instead of failing.
            if (customAttributes == null)
                attributes = new List<Attribute>();
            else
                attributes = new List<Attribute>(customAttributes);
        }

        public Attribute[] GetAttributes()
        {
            // ToArray copies the list, so changes to the returned array leave the stored
            // attributes unchanged.
            return attributes.ToArray();
        }

        public Attribute[] GetAttributes(Type attributeType)
        {
            List<Attribute> customAttributes = new List<Attribute>();
            foreach (Attribute customAttribute in attributes)
            {
                if (attributeType.IsAssignableFrom(customAttribute.GetType()))
                    customAttributes.Add(customAttribute);
            }
            return customAttributes.ToArray();
        }

        public Attribute GetAttribute(Type attributeType)
        {
            // Returns the first match in the order the attributes were added, or null if none
            // match.
            foreach (Attribute customAttribute in attributes)
            {
                if (attributeType.IsAssignableFrom(customAttribute.GetType()))
                    return customAttribute;
            }
            return null;
        }

        public void AddAttribute(Attribute attribute)
        {
            attributes.Add(attribute);
        }
    }
}
