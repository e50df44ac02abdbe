/*
 * Holds free-form product key metadata as a case-insensitive map from names to strings, and
 * exposes it as an IDictionary. LoadProperties fills the map from the child elements of a license
 * node, and WriteXmlTo writes each pair back as a child element. WriteDigestTo emits the same
 * pairs in a fixed order for the license digest. Validate imposes no check, so the constraint only
 * carries data. Three names, developers, workflowSpaces and users, are treated as well-known and
 * come before all others in the digest.
 */
namespace SelleZo.Licensing.Constraints
{
	using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.IO;
    using System.Xml;
    using SelleZo.Licensing;
    using SelleZo.Licensing.Utils;
	
	/// <summary>
    /// Constrains the product key parameters (metadata).
	/// </summary>
    public class ProductValuesConstraint : Constraint, IDictionary
	{
		
		#region Constructor
		public ProductValuesConstraint(License license) : base(license)
		{
            // Keys match regardless of case, so "Users" and "users" are one entry; the digest
            // relies on this so that a name cannot appear twice.
            values = CollectionsUtil.CreateCaseInsensitiveHashtable();
		}
		#endregion


		#region Fields
        private Hashtable values;
        /// <summary>
        /// The order of this array is the order in which well-known pairs enter the digest.
        /// </summary>
        private static string[] wellKnownProperties = new string[] { "developers", "workflowSpaces", "users" };
		#endregion


		#region Methods

        /// <summary>
        /// Loads the license element from the specified XML node.
        /// </summary>
        /// <param name="node">The xml node.</param>
        public override void LoadProperties(XmlNode node)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Hashtable.Add throws on a key already present, so two child elements whose names
                // differ only in case make loading fail. Existing entries are not cleared before
                // loading.
                values.Add(childNode.Name, childNode.InnerText);
            }
        }
        
        /// <summary>
        /// Write the license element as XML to specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/>.</param>
        public override void WriteXmlTo(XmlWriter writer)
        {
            writer.WriteStartElement(XmlQualifiedName.Name, XmlQualifiedName.Namespace);
            
            // Entries are written in hashtable order, which is unspecified; only the digest sorts
            // them. Each value is cast to string.
            foreach (DictionaryEntry item in values)
            {
                writer.WriteStartElement((string)item.Key);
                writer.WriteString((string)item.Value);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the position in wellKnownProperties, ignoring case, or -1 for a custom name;
        /// e.g. "USERS" gives 2.
        /// </summary>
        private int GetWellKnownPropertyIndex(string name)
        {
            for (int i = 0; i < wellKnownProperties.Length; i++)
            {
                if (StringUtil.CompareOrdinalIgnoreCase(wellKnownProperties[i], name) == 0)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Write the element to specified <see cref="BinaryWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="BinaryWriter"/>.</param>
        public override void WriteDigestTo(BinaryWriter writer)
        {
            writer.Write(XmlQualifiedName.Name);

            // well-known property values
            bool wellKnownOnly = true;
            // Slots indexed like wellKnownProperties, so the well-known pairs are written in array
            // order whatever the hashtable order.
            string[] wkp = new string[wellKnownProperties.Length];
            foreach(string key in values.Keys)
            {
                int wkpIndex = GetWellKnownPropertyIndex(key);
                if (wkpIndex != -1)
                {
                    wkp[wkpIndex] = (string)values[key];
                }
                else
                {
                    wellKnownOnly = false;
                }
            }

            for(int i = 0;i < wellKnownProperties.Length;i++)
            {
                if (wkp[i] != null)
                {
                    // The canonical spelling from the array is written, not the stored key, so a
                    // key loaded as "USERS" still enters the digest as "users".
                    writer.Write(wellKnownProperties[i]);
                    writer.Write(wkp[i]);
                }
            }

            // custom property values
            if (!wellKnownOnly)
            {
                // does a sorting at first
                string[] keys = new string[values.Count];
                values.Keys.CopyTo(keys, 0);

                // Sorting makes the digest independent of hashtable order. Trace: {users:5,
                // zeta:x, developers:2, alpha:y} writes the element name, then developers/2,
                // users/5, then alpha/y, zeta/x.
                Array.Sort(keys);

                foreach (string key in keys)
                {
                    // Well-known keys are skipped here because they were already written above.
                    if (GetWellKnownPropertyIndex(key) == -1)
                    {
                        writer.Write(key);
                        writer.Write((string)values[key]);
                    }
                }
            }
        }

        /// <summary>
        /// Validates the license manager.
        /// </summary>
        /// <param name="manager">The license validation manager.</param>
        public override void Validate(LicenseValidationManager manager)
        {
        }

        #region IDictionary Implementation
        public void Add(object key, object value)
        {
            values.Add(key, value);
        }

        public void Clear()
        {
            values.Clear();
        }

        public bool Contains(object key)
        {
            return values.Contains(key);
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public bool IsFixedSize
        {
            get
            {
                return values.IsFixedSize;
            }
        }

        public ICollection Keys
        {
            get 
            {
                return values.Keys;
            }
        }

        public void Remove(object key)
        {
            values.Remove(key);
        }

        public ICollection Values
        {
            get
            {
                return values.Values;
            }
        }

        public object this[object key]
        {
            get
            {
                return values[key];
            }
            set
            {
                values[key] = value;
            }
        }

        public string this[string key]
        {
            get
            {
                // Casts the stored value to string, so an entry added with a non-string value
                // through Add or the object indexer throws InvalidCastException here. A missing
                // key returns null.
                return (string)values[key];
            }
            set
            {
                values[key] = value;
            }
        }

        #endregion

        #region ICollection Implementation
        public void CopyTo(Array array, int index)
        {
            values.CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return values.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return values.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return values.SyncRoot;
            }
        }

        #endregion

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }
        #endregion
	}
}
