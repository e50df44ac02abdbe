namespace SelleZo.Licensing
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using SelleZo.Licensing.Utils;

    /// <summary>
    /// The named values of a license element. Names are compared ignoring case, and the values
    /// enumerate in the order they were added, which is the order the digest is written in.
    /// </summary>
    public class LicenseElementPropertyCollection
    {
        private LicenseElement owner;
        private OrderedDictionary properties = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

        public LicenseElementPropertyCollection(LicenseElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Gets the value of a property, or null when it is not set. Setting null removes the
        /// property; setting any value fails once the owning license is read-only.
        /// </summary>
        public object this[string name]
        {
            get
            {
                LicenseElementProperty property = (LicenseElementProperty)properties[name];
                return property == null ? null : property.Value;
            }
            set
            {
                if (owner.IsReadOnly)
                {
                    ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseIsReadOnly);
                }

                if (value == null)
                    properties.Remove(name);
                else
                    properties[name] = new LicenseElementProperty(value);
            }
        }

        /// <summary>
        /// Adds a loaded value; a name that is already present throws.
        /// </summary>
        public void Add(string name, object value)
        {
            properties.Add(name, new LicenseElementProperty(value));
        }

        /// <summary>
        /// Enumerates the property names as keys and <see cref="LicenseElementProperty"/> items as values.
        /// </summary>
        public IDictionaryEnumerator GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }
}
