/*
 * Base class for license elements: it loads its values from XML, writes them back as XML, and
 * writes a binary digest. Values are kept in a LicenseElementPropertyCollection keyed by XML local
 * name. Load settles the qualified name and then calls LoadProperties. LoadProperties matches each
 * child node against the public properties of the element's type (the license's type for a root
 * element), which are cached once per type in a shared table. Child elements whose matching
 * property is an ILicenseElement are built through LicenseElementFactory and loaded recursively.
 * WriteXmlTo and WriteDigestTo both walk the collection in its enumeration order and recurse into
 * nested elements, so the XML and the digest cover the same values in the same sequence.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Specialized;

using SelleZo.Licensing.Utils;

namespace SelleZo.Licensing
{
    /// <summary>
    /// Represents an element of a license. A license can have a hierarchical structure with child elements.
    /// </summary>
    /// <remarks>
    /// A license element has properties. Each of which can have aliases, effectively making the license elements hierarchically addressable. 
    /// Moreover, the <see cref="XmlQualifiedName"/> property identifies the element type (useful for serialization purposes).
    /// </remarks>
    public abstract class LicenseElement : ILicenseElement, IDisposable
    {
        /// <summary>
        /// Key of each entry in a per-type property table: Name is the XML name the property is
        /// matched against, and Index is its position in the order GetProperties returned. No
        /// equality override is shown, so entries are reached by enumerating the keys rather than
        /// by building a new key for a lookup.
        /// </summary>
        private class PropertyInfoKey
        {
            private int index;
            private string name;

            public int Index
            {
                get
                {
                    return index;
                }
                set
                {
                    index = value;
                }
            }

            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                }
            }
        }

        private License license;
        private XmlQualifiedName xmlQualifiedName;
        private LicenseElementPropertyCollection properties;

        /// <summary>
        /// Guards the first fill of propertiesInfoCache for a type so that two threads cannot both
        /// add an entry for the same type.
        /// </summary>
        private static object lockObject = new object();
        /// <summary>
        /// Maps an element Type to its table of PropertyInfoKey to PropertyInfo, built by
        /// GetPropertiesInfo and shared by every instance of that type.
        /// </summary>
        private static Hashtable propertiesInfoCache = CollectionsUtil.CreateCaseInsensitiveHashtable();

        /// <summary>
        /// Constructs a license element.
        /// </summary>
        public LicenseElement() : this(null)
        {
        }

        /// <summary>
        /// Constructs a license element out of a license.
        /// </summary>
        /// <param name="license">The license.</param>
        public LicenseElement(License license)
        {
            this.license = license;
            // The collection receives this element as its owner and holds every value that is
            // loaded, set through the indexer, or written out.
            this.properties = new LicenseElementPropertyCollection(this);
        }

        ~LicenseElement()
        {
            // Finalizer path: passes false so overrides release only unmanaged state.
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the license.
        /// </summary>
        /// <value>The license.</value>
        [XmlIgnore]
        public License License
        {
            get
            {
                return license;
            }
        }

        /// <summary>
        /// Gets the XML qualified name that identifies this license element type.
        /// </summary>
        /// <value>The XML qualified name.</value>
        [XmlIgnore]
        public virtual XmlQualifiedName XmlQualifiedName
        {
            get
            {
                // Resolved lazily from the factory's well-known type registry and then cached in
                // the field, so a name assigned through the setter or by Load takes precedence
                // over the registry.
                if (xmlQualifiedName == null)
                {
                    xmlQualifiedName = LicenseElementFactory.GetWellKnownLicenseElementTypesXmlQualifiedName(this.GetType());
                    if (xmlQualifiedName == null)
                    {
                        ThrowUtil.CreateLicenseException(ResourceStrings.ExLicenseElementXmlQualifiedNameNotSetForType, this.GetType().FullName);
                    }
                }
                return xmlQualifiedName;
            }
            set
            {
                // Changes are refused while the owning license is read-only; an element with no
                // license is always writable.
                if (this.IsReadOnly)
                {
                    ThrowUtil.ThrowArgumentException("value");
                }
                xmlQualifiedName = value;
            }
        }

        [XmlIgnore]
        protected LicenseElementPropertyCollection Properties
        {
            get
            {
                return properties;
            }
        }

        /// <summary>
        /// Gets or sets the element value.
        /// </summary>
        /// <value>The element value.</value>
        protected object ElementValue
        {
            get
            {
                // "#text" is the LocalName that XmlNode reports for text nodes, so LoadProperties
                // stores an element's own text under this key and the writers emit it as bare
                // content rather than as a child element.
                return properties["#text"];
            }
            set
            {
                properties["#text"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of a given property.
        /// </summary>
        /// <value>The value of the property identified by <paramref name="key"/>.</value>
        public object this[string key]
        {
            set
            {
                properties[key] = value;
            }
            get
            {
                return properties[key];
            }
        }

        /// <summary>
        /// Gets a flag indicating whether this object is read-only.
        /// </summary>
        [XmlIgnore]
        public bool IsReadOnly
        {
            get
            {
                if (license == null)
                    return false;

                return license.IsReadOnly;
            }
        }

        [XmlIgnore]
        protected internal virtual bool IsRootElement
        {
            get
            {
                // Overrides that return true make GetElementType use the license's type for
                // property lookup and make WriteDigestTo include the namespace.
                return false;
            }
        }

        /// <summary>
        /// Loads a license element's properties from the XML node.
        /// </summary>
        /// <param name="node">The XML node from which the properties are loaded.</param>
        public virtual void Load(XmlNode node)
        {
            if (node == null)
            {
                ThrowUtil.ThrowArgumentNullException("node");
            }

            // The getter normally resolves the name itself; the node's own name and namespace are
            // used only when it yields null.
            if (this.XmlQualifiedName == null)
            {
                this.xmlQualifiedName = new XmlQualifiedName(node.Name, node.NamespaceURI);
            }

            this.LoadProperties(node);
        }

        public virtual void LoadProperties(XmlNode node)
        {
            // Obtained through the shared cache, so reflection runs once per element type.
            Hashtable propertiesInfo = GetPropertiesInfo(this.GetElementType());

            // Each child node is tried against the properties in hash-table enumeration order, and
            // the first match that converts supplies the value.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                object value = null;

                if (propertiesInfo != null)
                {
                    foreach (PropertyInfoKey propertyInfoKey in propertiesInfo.Keys)
                    {
                        string childPropertyName = propertyInfoKey.Name;
                        PropertyInfo propertyInfo = (PropertyInfo)propertiesInfo[propertyInfoKey];

                        string childNodeElementName = childNode.LocalName;

                        // The name match ignores case; when the matching property holds a nested
                        // element, the factory builds it from the node and it loads its own
                        // subtree.
                        if (String.Compare(childPropertyName, childNodeElementName, true) == 0 &&
                            typeof(ILicenseElement).IsAssignableFrom(propertyInfo.PropertyType))
                        {
                            ILicenseElement childLicenseElement = LicenseElementFactory.Create(this.License, childNode);
                            if (childLicenseElement != null)
                            {
                                childLicenseElement.Load(childNode);
                                value = childLicenseElement;
                            }
                        }
                        else
                        {
                            bool digestXmlString = false;
                            // A text node matches any property marked XmlText, and an element node
                            // matches a property with the same name. Any other node kind, such as
                            // a comment, ends the search, so that node is skipped.
                            if (childNode.NodeType == XmlNodeType.Text)
                            {
                                digestXmlString = (propertyInfo.GetCustomAttributes(typeof(XmlTextAttribute), true).Length > 0);
                            }
                            else if (childNode.NodeType == XmlNodeType.Element)
                            {
                                digestXmlString = (String.Compare(childPropertyName, childNodeElementName, true) == 0);
                            }
                            else
                            {
                                break;
                            }

                            if (digestXmlString)
                            {
                                try
                                {
                                    value = XmlValueToPropertyValue(propertyInfo, childNode);
                                    // The search stops after the first conversion even if it
                                    // returns null, for example when the element is empty.
                                    break; // finish foreach
                                }
                                catch (Exception ex)
                                {
                                    // Conversion errors such as bad base64 or an unconvertible
                                    // number are rethrown as a license format exception that names
                                    // the node.
                                    ThrowUtil.ThrowLicenseFormatException(ResourceStrings.ExLicenseLoadFailedToReadPropertyValueOfNode, childNodeElementName, ex);
                                }
                            }
                        }
                    }
                }

                // Only non-null values are stored, keyed by the node's local name, so a text node
                // lands under "#text".
                if (value != null)
                {
                    // there are licenses with more than one text node
                    this.Properties.Add(childNode.LocalName, value);
                    // The break leaves the outer loop, so every child node after the first stored
                    // text node is ignored, not only later text nodes.
                    if (childNode.NodeType == XmlNodeType.Text)
                        break;
                }
            }
        }
        
        /// <summary>
        /// Writes this license element into the specified Writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public virtual void WriteXmlTo(XmlWriter writer)
        {
            // Reads the XmlQualifiedName property, so an unresolved name is looked up here.
            writer.WriteStartElement(XmlQualifiedName.Name, XmlQualifiedName.Namespace);
            this.WritePropertiesXmlTo(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the properties of this element into the specified Writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected virtual void  WritePropertiesXmlTo(XmlWriter writer)
        {
            // The same enumeration order is used by WritePropertiesDigestTo, keeping the XML and
            // the digest aligned.
            IDictionaryEnumerator enumerator = this.properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string propertyName = (string)enumerator.Key;
                LicenseElementProperty propertyValue = (LicenseElementProperty)enumerator.Value;
                WritePropertyXmlTo(writer, propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Writes the specified property into the specified XML writer.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The property value.</param>
        protected virtual void WritePropertyXmlTo(XmlWriter writer, string propertyName, LicenseElementProperty propertyValue)
        {
            object value = propertyValue.Value;

            if (value != null)
            {
                // A nested element writes its own start and end tags named by its qualified name,
                // so the property key is not written here.
                if (typeof(ILicenseElement).IsAssignableFrom(propertyValue.Type))
                {
                    ((ILicenseElement)value).WriteXmlTo(writer);
                }
                else
                {
                    Type propType = propertyValue.Type;

                    // Ordinary properties become child elements; "#text" is written as text inside
                    // the element that is already open.
                    if (propertyName != "#text")
                    {
                        writer.WriteStartElement(propertyName);
                    }
                    
                    if (propType == typeof(byte[]))
                    {
                        // The attribute must come before the content. LoadProperties decodes
                        // base64 only when this exact attribute value is present.
                        writer.WriteAttributeString("encoding", "base64Binary");
                        byte[] data = (byte[])value;
                        writer.WriteBase64(data, 0, data.Length);
                    }
                    else if (propertyValue.Type == typeof(Guid))
                    {
                        Guid guid = (Guid)value;
                        // An empty Guid yields an empty element, which reloads as empty inner text
                        // and therefore as no stored value.
                        if (guid != Guid.Empty)
                        {
                            // Lower-cased "D" format, such as
                            // 0f8fad5b-d9cb-469f-a165-70867728950e, which the Guid converter
                            // parses back on load.
                            writer.WriteValue(guid.ToString().ToLower());
                        }
                    }
                    else if (propType.IsEnum)
                    {
                        // The cast unboxes to int, so enum properties are expected to have int as
                        // their underlying type. The number is read back through the enum's type
                        // converter.
                        writer.WriteValue((int)value);
                    }
                    else
                    {
                        writer.WriteValue(value);
                    }

                    if (propertyName != "#text")
                    {
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Writes this license element digest into the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public virtual void WriteDigestTo(BinaryWriter writer)
        {
            // BinaryWriter length-prefixes strings, so adjacent names and values cannot run
            // together ambiguously.
            writer.Write(XmlQualifiedName.Name);
           
            if (this.IsRootElement)
            {
                // Only the root contributes its namespace; nested elements contribute their names
                // alone.
                writer.Write(this.XmlQualifiedName.Namespace);
            }

            this.WritePropertiesDigestTo(writer);
        }

        /// <summary>
        /// Writes this license element properties digest into the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected virtual void  WritePropertiesDigestTo(BinaryWriter writer)
        {
            IDictionaryEnumerator enumerator = this.properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string propertyName = (string)enumerator.Key;
                LicenseElementProperty propertyValue = (LicenseElementProperty)enumerator.Value;
                this.WritePropertyDigestTo(writer, propertyName, propertyValue);
            }
        }
        
        /// <summary>
        /// Writes the specified property digest into the specified XML writer.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The property value.</param>
        protected virtual void WritePropertyDigestTo(BinaryWriter writer, string propertyName, LicenseElementProperty propertyValue)
        {
            object value = propertyValue.Value;

            if (value != null)
            {
                Type type = propertyValue.Type;
                if (typeof(ILicenseElement).IsAssignableFrom(type))
                {
                    ((ILicenseElement)value).WriteDigestTo(writer);
                }
                else
                {
                    // The property name precedes its value so that equal values under different
                    // names give different digests; text content is written bare.
                    if (propertyName != "#text")
                    {
                        writer.Write(propertyName);
                    }
                    
                    PropertyValueToDigest(writer, type, value);
                }
            }
        }

        #region ILicenseElement Members

        XmlQualifiedName ILicenseElement.XmlQualifiedName
        {
            get
            {
                return this.XmlQualifiedName;
            }
            set
            {
                this.XmlQualifiedName = value;
            }
        }

        void ILicenseElement.Load(XmlNode node)
        {
            this.Load(node);
        }

        void ILicenseElement.WriteXmlTo(XmlWriter writer)
        {
            this.WriteXmlTo(writer);
        }

        void ILicenseElement.WriteDigestTo(BinaryWriter writer)
        {
            this.WriteDigestTo(writer);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the <see cref="LicenseElement"/>.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Releases all resources used by the <see cref="SelleZo.Licensing.LicenseElement"/>.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to
        /// release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {

        }

        #endregion

        /// <summary>
        /// Double-checked lookup: an unlocked read serves the common case, and the re-check under
        /// the lock stops a second thread from adding the same type, which Hashtable.Add would
        /// reject.
        /// </summary>
        private static Hashtable GetPropertiesInfo(Type type)
        {
            Hashtable propertiesInfo = propertiesInfoCache[type] as Hashtable;
            if (propertiesInfo == null)
            {
                lock (lockObject)
                {
                    propertiesInfo = propertiesInfoCache[type] as Hashtable;
                    if (propertiesInfo != null)
                    {
                        return propertiesInfo;
                    }

                    propertiesInfo = CollectionsUtil.CreateCaseInsensitiveHashtable();

                    int index = 0;

                    // Public instance properties, inherited ones included; the cached table
                    // records their order through Index.
                    PropertyInfo[] propertiesInfoArray = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                    foreach (PropertyInfo propertyInfo in propertiesInfoArray)
                    {
                        // XmlIgnore removes a property from matching, which is why License,
                        // XmlQualifiedName and IsReadOnly carry it.
                        object[] xmlIgnoreAttribute = propertyInfo.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
                        if (xmlIgnoreAttribute.Length == 0)
                        {
                            string propertyName = null;

                            object[] xmlElementAttribute = propertyInfo.GetCustomAttributes(typeof(XmlElementAttribute), true);
                            if (xmlElementAttribute.Length > 0)
                            {
                                // An XmlElement name overrides the CLR name; for example,
                                // [XmlElement("expires")] on Expiration makes the table key
                                // "expires".
                                propertyName = ((XmlElementAttribute)xmlElementAttribute[0]).ElementName;
                            }

                            // A null or empty ElementName falls back to the property name.
                            if (StringUtil.IsNullOrEmpty(propertyName))
                            {
                                propertyName = propertyInfo.Name;
                            }
                            PropertyInfoKey propertyInfoKey = new PropertyInfoKey();
                            propertyInfoKey.Index = index++;
                            propertyInfoKey.Name = propertyName;
                            propertiesInfo.Add(propertyInfoKey, propertyInfo);
                        }
                    }

                    propertiesInfoCache.Add(type, propertiesInfo);
                }
            }
            return propertiesInfo;
        }

        private static object XmlValueToPropertyValue(PropertyInfo propertyInfo, XmlNode propertyNode)
        {
            string innerText = propertyNode.InnerText;
            // Empty content maps to null, which LoadProperties treats as "nothing to store".
            if (innerText.Length == 0)
            {
                return null;
            }

            Type propertyType = propertyInfo.PropertyType;
            DateTime dateTimeValue;
            // Parsed with the current culture. A date that fails to parse is not primitive, so it
            // falls through to the last branch and comes back as the raw string.
            if (propertyType == typeof(DateTime) && DateTime.TryParse(innerText, out dateTimeValue))
            {
                return dateTimeValue;
            }
            else if (propertyType == typeof(byte[]))
            {
                XmlAttribute encodingAttr = propertyNode.Attributes["encoding"];
                // Without the base64 attribute, a byte[] property likewise falls through and
                // receives the raw text.
                if (encodingAttr != null && encodingAttr.Value == "base64Binary")
                {
                    return Convert.FromBase64String(innerText);
                }
            }

            // Primitives, enums, decimal, TimeSpan and Guid go through the type's converter with
            // the invariant culture, so "1.5" becomes 1.5 whatever the machine's culture. If no
            // converter accepts strings, the result is null. Every other type, string included,
            // gets the inner text unchanged.
            if (propertyType.IsPrimitive ||
                propertyType.IsEnum ||
                propertyType == typeof(decimal) ||
                propertyType == typeof(TimeSpan) ||
                propertyType == typeof(Guid))
            {
                System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(propertyType);
                if (converter != null && converter.CanConvertFrom(typeof(string)))
                {
                    // will honor single value types
                    return converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, innerText);
                }
            }
            else
            {
                return innerText;
            }

            return null;
        }

        private static void PropertyValueToDigest(BinaryWriter writer, Type type, object value)
        {
            // Each supported type is written in BinaryWriter's fixed binary form. A type not
            // listed contributes nothing beyond the property name written by the caller.
            if (type == typeof(string)) writer.Write((string)value);
            else if (type == typeof(int)) writer.Write((int)value);
            else if (type == typeof(Guid)) { Guid guid = (Guid)value; writer.Write(guid.ToByteArray()); }
            else if (type == typeof(DateTime)) writer.Write(((DateTime)value).ToUniversalTime().Ticks);

            else if (type == typeof(Byte)) writer.Write((Byte)value);
            else if (type == typeof(Byte[])) writer.Write((Byte[])value);
            else if (type == typeof(SByte)) writer.Write((SByte)value);
            else if (type == typeof(Int16)) writer.Write((Int16)value);
            else if (type == typeof(Int64)) writer.Write((Int64)value);
            else if (type == typeof(UInt16)) writer.Write((UInt16)value);
            else if (type == typeof(UInt32)) writer.Write((UInt32)value);
            else if (type == typeof(UInt64))  writer.Write((UInt64)value);
            else if (type == typeof(Single))  writer.Write((Single)value);
            else if (type == typeof(Double))  writer.Write((Double)value);
            else if (type == typeof(TimeSpan))  writer.Write(((TimeSpan)value).Ticks);
            else if (type == typeof(Decimal)) writer.Write((Decimal)value);
            else if (type.IsEnum) writer.Write((int)value);
        }

        private Type GetElementType()
        {
            // Non-root elements match against their own runtime type; the root matches against the
            // license's type, so a root element's XML is bound to the license class's properties.
            if (!this.IsRootElement)
                return GetType();

            return license.GetType();
        }
    }
}
