/*
 * Supplies the property-grid descriptors for schema objects shown in the tree.
 * XmlSchemaComplexTypeTypeDescriptor.GetProperties wraps the reflected properties of a complex
 * type by name, adds computed entries and returns them in a fixed order. Every descriptor here
 * expects the component to be an IXmlSchemaObjectTreeNode and reads or writes that node's
 * SchemaObject, so the grid edits the schema through its tree node. Where a descriptor's
 * attributes include a ReadOnlyAttribute, that attribute decides IsReadOnly before any fallback
 * applies. The Type descriptors convert between qualified names and "namespace:name" strings, and
 * the occurrence descriptors normalise input before storing it as strings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.Editors;
using Cm = SelleZo.Sequence.Design.Web.UI.Xml.Schemas.Cm;


namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	/// <summary>
	/// Exposes a complex type's properties to the grid under grouped and renamed descriptors. The
	/// isReadOnly flag given here reaches every descriptor GetProperties builds.
	/// </summary>
	internal class XmlSchemaComplexTypeTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaComplexType>
	{
		#region Construction

		internal XmlSchemaComplexTypeTypeDescriptor(XmlSchemaComplexType complexType, ICustomTypeDescriptor parent, bool isReadOnly)
			: base(complexType, parent, isReadOnly)
		{
		}

		#endregion
		
		#region TypeDescriptor

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// One ReadOnlyAttribute instance is shared by every descriptor built below, so all
			// rows for this type are editable or locked together.
			ReadOnlyAttribute readOnlyAttr = new ReadOnlyAttribute(IsReadOnly);

            XmlSchemaComplexType schemaObject = SchemaObject;

			#region Available properties and descriptors
			XmlSchemaObjectPropertyDescription Name = null;
			XmlSchemaComplexTypeTypePropertyDescription type = null;

			//Complex type properties
			XmlSchemaObjectPropertyDescription IsAbstract = null;
			XmlSchemaObjectPropertyDescription Block = null;
			XmlSchemaObjectPropertyDescription Final = null;
			XmlSchemaObjectPropertyDescription IsMixed = null;

			//XmlSchemaObject properties
			XmlSchemaObjectPropertyDescription id = null;
			#endregion

			#region Loop through each source property descriptor and wrap them
			// Only six reflected names are picked up; every other base property is left out of the
			// result. The final collection lists Name, Type, IsAbstract, Block, Final, IsMixed, Id
			// and Annotation in that order, whatever order the base enumerates them in.
			foreach (PropertyDescriptor property in base.GetProperties(attributes))
			{
				if (property.Name == "Name")
				{
					Name = new XmlSchemaObjectPropertyDescription(
						property, new Attribute[] { Cm.GeneralCategory, Cm.RefreshPropertiesAll, readOnlyAttr});
				}
				else if (property.Name == "IsAbstract")
				{
					// The grid shows "Abstract" in place of the reflected IsAbstract, and IsMixed
					// below becomes "Mixed".
					IsAbstract = new XmlSchemaObjectPropertyDescription(
						property, new Attribute[] { Cm.PropertiesCategory, new DisplayNameAttribute("Abstract"), readOnlyAttr });
				}
				else if (property.Name == "Block")
				{
					Block = new XmlSchemaObjectPropertyDescription(
                        property, new Attribute[] { Cm.PropertiesCategory, readOnlyAttr });
				}
				else if (property.Name == "Final")
				{
					Final = new XmlSchemaObjectPropertyDescription(
                        property, new Attribute[] { Cm.PropertiesCategory, readOnlyAttr, readOnlyAttr });
				}
				else if (property.Name == "IsMixed")
				{
					IsMixed = new XmlSchemaObjectPropertyDescription(
						property, new Attribute[] { Cm.PropertiesCategory, new DisplayNameAttribute("Mixed"), readOnlyAttr});
				}
				else if (property.Name == "Id")
				{
                    id = new XmlSchemaObjectPropertyDescription(property, new Attribute[] { Cm.PropertiesCategory, readOnlyAttr });
				}
			}

            // Type does not wrap a reflected property. It is computed from the complex type
            // itself, so it is created outside the loop.
            type = new XmlSchemaComplexTypeTypePropertyDescription(schemaObject, new Attribute[] { Cm.GeneralCategory, readOnlyAttr });
            #endregion

			//Return the new property descriptor collection
			return new PropertyDescriptorCollection(new PropertyDescriptor[] { Name, type, IsAbstract, Block, Final, IsMixed, id, new XmlSchemaAnnotationPropertyDescription(readOnlyAttr) });
		}
		#endregion

    }

	#region PropertyDescriptors

	/// <summary>
	/// Schema element property container
	/// </summary>
	internal sealed class XmlSchemaObjectPropertyDescription : PropertyDescriptor
	{
		#region Fields
		/// <summary>
		/// The wrapped reflected descriptor. Every value call is forwarded to it, with the tree
		/// node's schema object passed in place of the component.
		/// </summary>
		private PropertyDescriptor parent;
		/// <summary>
		/// When true, SetValue stores null in place of an empty string. The flag starts false, and
		/// GetProperties never sets it.
		/// </summary>
		private bool convertEmptyStringToNull;
		#endregion

		#region Construction

		/// <summary>
		/// The extra attributes go to the base constructor together with the wrapped descriptor,
		/// which is also kept for forwarding.
		/// </summary>
		internal XmlSchemaObjectPropertyDescription(
			PropertyDescriptor parent, params Attribute[] attributes)
			: base(parent, attributes)
		{
			this.parent = parent;
		}

		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return parent.DesignTimeOnly; }
		}

		public override bool IsReadOnly
		{
			get
			{
				// A ReadOnlyAttribute on this descriptor decides the result; the wrapped
				// property's own writability is used only when there is none.
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				if (readOnlyAttribute != null)
				{
					return readOnlyAttribute.IsReadOnly;
				}
				return parent.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get { return parent.ComponentType; }
		}

		public override Type PropertyType
		{
			get { return parent.PropertyType; }
		}
		
		public bool ConvertEmptyStringToNull
		{
			get { return convertEmptyStringToNull; }
			set { convertEmptyStringToNull = value; }
		}
		
		#endregion

		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			// The grid passes the tree node as the component. The cast throws InvalidCastException
			// for any other object, and the value is read from the node's schema object.
			return parent.GetValue(((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		public override bool CanResetValue(object component)
		{
			return parent.CanResetValue(((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		public override void ResetValue(object component)
		{
			parent.ResetValue(((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		public override void SetValue(object component, object value)
		{
			// For example, with ConvertEmptyStringToNull true, "" is stored as null, while " " has
			// length 1 and is stored unchanged.
			if (value is string && ((string) value).Length == 0 && convertEmptyStringToNull)
			{
				value = null;
			}
			parent.SetValue(((IXmlSchemaObjectTreeNode) component).SchemaObject, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return parent.ShouldSerializeValue(
				((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		#endregion
	}
	
	internal sealed class XmlSchemaAttributeFixedOrDefaultPropertyDescription : PropertyDescriptor
	{
		#region Fields
		/// <summary>
		/// Wraps either FixedValue or DefaultValue of an attribute. The inherited Name tells
		/// SetValue which rule to apply.
		/// </summary>
		private PropertyDescriptor parent;
		#endregion

		#region Construction

		internal XmlSchemaAttributeFixedOrDefaultPropertyDescription(
			PropertyDescriptor parent, params Attribute[] attributes)
			: base(parent, attributes)
		{
			this.parent = parent;
		}

		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return parent.DesignTimeOnly; }
		}

		public override bool IsReadOnly
		{
			get
			{
				// A ReadOnlyAttribute given at construction wins; otherwise the wrapped property
				// decides.
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				if (readOnlyAttribute != null)
				{
					return readOnlyAttribute.IsReadOnly;
				}
				return parent.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get { return parent.ComponentType; }
		}

		public override Type PropertyType
		{
			get { return parent.PropertyType; }
		}
		
		#endregion

		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			return parent.GetValue(((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		public override bool CanResetValue(object component)
		{
			return parent.CanResetValue(((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		public override void ResetValue(object component)
		{
			parent.ResetValue(((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		public override void SetValue(object component, object value)
		{
			// Assumes the node's schema object is an XmlSchemaAttribute; the cast throws
			// otherwise.
			XmlSchemaAttribute schemaObject = (XmlSchemaAttribute)((IXmlSchemaObjectTreeNode)component).SchemaObject;
			// FixedValue is cleared to null only while DefaultValue is null. DefaultValue is
			// cleared to null only while FixedValue is null. Otherwise an empty string is stored.
			if (Name == "FixedValue" && schemaObject.DefaultValue == null)
			{
				// The value is cast to string, so a non-null value of another type throws
				// InvalidCastException.
				if (value != null && ((string)value).Length == 0)
				{
					value = null;
				}
			}
			else if (Name == "DefaultValue" && schemaObject.FixedValue == null)
			{
				if (value != null && ((string)value).Length == 0)
				{
					value = null;
				}
			}
			// Any other property name passes the value through unchanged.
			parent.SetValue(schemaObject, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return parent.ShouldSerializeValue(((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		#endregion
	}

	/// <summary>
	/// Computed Type row for an element. It shows the name of the inline type or of the referenced
	/// type; on write it replaces either one with a qualified name parsed from the text.
	/// </summary>
	internal sealed class XmlSchemaElementTypePropertyDescription : PropertyDescriptor
	{
		#region Fields
		/// <summary>
		/// The element captured at construction. IsReadOnly consults it, while GetValue and
		/// SetValue work on the component's schema object.
		/// </summary>
		private XmlSchemaElement owner;
		#endregion
		
		#region Construction

		internal XmlSchemaElementTypePropertyDescription(XmlSchemaElement owner, params Attribute[] attributes)
			: base("Type", attributes)
		{
			this.owner = owner;
		}

		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return true; }
		}

		public override bool IsReadOnly
		{
			get
			{
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				if (readOnlyAttribute != null)
				{
					return readOnlyAttribute.IsReadOnly;
				}
				// Without a ReadOnlyAttribute, the row is locked while the element defines its
				// type inline, so only named type references can be typed in.
				return (owner.SchemaType != null);
			}
		}

		public override Type ComponentType
		{
			get { return typeof(XmlSchemaElement); }
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

		#endregion

		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			XmlSchemaElement schemaObject = (XmlSchemaElement)((IXmlSchemaObjectTreeNode)component).SchemaObject;
			XmlSchemaType schemaType = schemaObject.SchemaType;
			if (schemaType != null)
			{
				// Any inline type that is not simple is cast to XmlSchemaComplexType.
				if (schemaType is XmlSchemaSimpleType)
				{
					return XsdUtil.GetXmlSchemaSimpleTypeTypeName((XmlSchemaSimpleType) schemaType);
				}
				return XsdUtil.GetXmlSchemaComplexTypeTypeName((XmlSchemaComplexType) schemaType);
			}
			if (schemaObject.SchemaTypeName.IsEmpty)
			{
				return String.Empty;
			}
			// Read-only mode shows XsdUtil's form of the name. Editable mode shows
			// XmlQualifiedName.ToString, which is "namespace:name" (or just the name when the
			// namespace is empty), the same shape SetValue parses.
			if (IsReadOnly)
			{
				return XsdUtil.GetNameFromQualifiedName(schemaObject.SchemaTypeName, schemaObject);
			}
			return schemaObject.SchemaTypeName.ToString();
		}

		/// <summary>
		/// Reset is not supported: CanResetValue always returns false and ResetValue does nothing.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
			// A null value leaves the element untouched, unlike an empty string, which clears the
			// type name below.
			if (value == null)
			{
				return;
			}
			XmlSchemaElement schemaObject = (XmlSchemaElement)((IXmlSchemaObjectTreeNode)component).SchemaObject;
			string ns, name;
			string s = value.ToString();
			if (String.IsNullOrEmpty(s))
			{
				// Only the named reference is cleared; an inline SchemaType is kept.
				schemaObject.SchemaTypeName = XmlQualifiedName.Empty;
				return;
			}
			if (schemaObject.SchemaType != null)
			{
				// A typed-in name takes the place of an inline type, so the inline definition is
				// removed first.
				schemaObject.SchemaType = null;
			}
			// Splitting on the last colon lets the namespace itself contain colons. "urn:a:b:Item"
			// gives namespace "urn:a:b" and name "Item"; "Item" gives an empty namespace; ":Item",
			// with its colon at index 0, is taken whole as the name.
			int index = s.LastIndexOf(':');
			if (index > 0)
			{
				ns = s.Substring(0, index);
				name = s.Substring(index + 1);
			}
			else
			{
				ns = String.Empty;
				name = s;
			}
			schemaObject.SchemaTypeName = new XmlQualifiedName(name, ns);
			// After the new name is set, the element's Namespaces is reset to null.
			schemaObject.Namespaces = null;
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		#endregion
		
	}
	
	/// <summary>
	/// Same Type handling as the element version, but for attributes, whose inline type is always
	/// simple; this SetValue leaves Namespaces as it is.
	/// </summary>
	internal sealed class XmlSchemaAttributeTypePropertyDescription : PropertyDescriptor
	{
		#region Fields
		/// <summary>
		/// The attribute captured at construction, read only by IsReadOnly.
		/// </summary>
		private XmlSchemaAttribute owner;
		#endregion
		
		#region Construction

		internal XmlSchemaAttributeTypePropertyDescription(XmlSchemaAttribute owner, params Attribute[] attributes) : base("Type", attributes)
		{
			this.owner = owner;
		}

		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return true; }
		}

		public override bool IsReadOnly
		{
			get
			{
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				if (readOnlyAttribute != null)
				{
					return readOnlyAttribute.IsReadOnly;
				}
				// Locked while an inline simple type is present.
				return (owner.SchemaType != null);
			}
		}

		public override Type ComponentType
		{
			get { return typeof(XmlSchemaAttribute); }
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

		#endregion
		
		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			XmlSchemaAttribute schemaObject = (XmlSchemaAttribute) ((IXmlSchemaObjectTreeNode) component).SchemaObject;
			XmlSchemaSimpleType schemaType = schemaObject.SchemaType;
			if (schemaType != null)
			{
				return XsdUtil.GetXmlSchemaSimpleTypeTypeName(schemaType);
			}
			if (schemaObject.SchemaTypeName.IsEmpty)
			{
				return String.Empty;
			}
			// Returns the "namespace:name" form that SetValue splits back apart.
			return schemaObject.SchemaTypeName.ToString();
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
			if (value == null)
			{
				return;
			}
			XmlSchemaAttribute schemaObject = (XmlSchemaAttribute) ((IXmlSchemaObjectTreeNode) component).SchemaObject;
			string s = value.ToString();
			// Empty text clears only the named reference; a null value (handled above) changes
			// nothing.
			if (String.IsNullOrEmpty(s))
			{
				schemaObject.SchemaTypeName = XmlQualifiedName.Empty;
				return;
			}
			if (schemaObject.SchemaType != null)
			{
				schemaObject.SchemaType = null;
			}
			string ns, name;
			// Splits on the last colon, as the element descriptor does: "urn:x:Code" becomes
			// namespace "urn:x" and name "Code".
			int index = s.LastIndexOf(':');
			if (index > 0)
			{
				ns = s.Substring(0, index);
				name = s.Substring(index + 1);
			}
			else
			{
				ns = String.Empty;
				name = s;
			}
			schemaObject.SchemaTypeName = new XmlQualifiedName(name, ns);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		#endregion
		
	}
	
	/// <summary>
	/// Type row for a simple type definition. It is always read-only, its text comes from XsdUtil,
	/// and writes are ignored.
	/// </summary>
	internal sealed class XmlSchemaSimpleTypeTypePropertyDescription : PropertyDescriptor
	{
		#region Fields
		private XmlSchemaSimpleType owner;
		#endregion
		
		#region Construction

		internal XmlSchemaSimpleTypeTypePropertyDescription(XmlSchemaSimpleType owner, params Attribute[] attributes) : base("Type", attributes)
		{
			this.owner = owner;
		}

		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return true; }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override Type ComponentType
		{
			get { return typeof(XmlSchemaSimpleType); }
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

		#endregion
		
		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			// Casts the node's schema object to XmlSchemaSimpleType; any other object type throws.
			return XsdUtil.GetXmlSchemaSimpleTypeTypeName((XmlSchemaSimpleType) ((IXmlSchemaObjectTreeNode) component).SchemaObject);
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Does nothing, which matches IsReadOnly always returning true.
		/// </summary>
		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		#endregion
		
	}
	
	/// <summary>
	/// Read-only Type row for complex types, created by GetProperties above; writes are discarded.
	/// </summary>
	internal sealed class XmlSchemaComplexTypeTypePropertyDescription : PropertyDescriptor
	{
		#region Fields
		private XmlSchemaComplexType owner;
		#endregion
		
		#region Construction

		internal XmlSchemaComplexTypeTypePropertyDescription(XmlSchemaComplexType owner, Attribute[] attributes) : base("Type", attributes)
		{
			this.owner = owner;
		}

		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return true; }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override Type ComponentType
		{
			get { return typeof(XmlSchemaComplexType); }
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

        #endregion

        #region PropertyDescriptor

        public override object GetValue(object component)
        {
            // Casts the node's schema object to XmlSchemaComplexType; any other object type
            // throws.
            return XsdUtil.GetXmlSchemaComplexTypeTypeName((XmlSchemaComplexType)((IXmlSchemaObjectTreeNode)component).SchemaObject);
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        #endregion
    }
    
	/// <summary>
	/// Annotation row that edits, through a multiline editor, the first documentation text of an
	/// annotated schema object.
	/// </summary>
	internal sealed class XmlSchemaAnnotationPropertyDescription : PropertyDescriptor
	{
		#region Construction

		/// <summary>
		/// This overload has no ReadOnlyAttribute, so the row it builds is editable.
		/// </summary>
		internal XmlSchemaAnnotationPropertyDescription()
			: base("Annotation", new Attribute[] { Cm.GeneralCategory, new EditorAttribute(typeof(MultilineStringWebUITypeEditor), typeof(IWebUITypeEditor)) })
		{
		}

		/// <summary>
		/// Adds the shared read-only flag to the same category and editor attributes.
		/// </summary>
		internal XmlSchemaAnnotationPropertyDescription(ReadOnlyAttribute readOnlyAttr)
			: this(new Attribute[] { Cm.GeneralCategory, new EditorAttribute(typeof(MultilineStringWebUITypeEditor), typeof(IWebUITypeEditor)), readOnlyAttr })
		{
		}

		internal XmlSchemaAnnotationPropertyDescription(Attribute[] attributes)
			: base("Annotation", attributes)
		{
		}
		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return false; }
		}

		public override bool IsReadOnly
		{
			get
			{
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				// With no ReadOnlyAttribute the row is editable; there is no wrapped property to
				// fall back on.
				return (readOnlyAttribute != null) && readOnlyAttribute.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get { return typeof(XmlSchemaElement); }
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

		#endregion
		
		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			// The schema object is cast to XmlSchemaAnnotated, so any other object throws here.
			XmlSchemaAnnotation annotation = ((XmlSchemaAnnotated)((IXmlSchemaObjectTreeNode)component).SchemaObject).Annotation;
			if (annotation == null)
			{
				return String.Empty;
			}

			// Only the first documentation item and its first markup node are read, and appinfo
			// items are skipped. For example, documentation holding the text "Order id" followed
			// by an element returns "Order id".
			XmlSchemaDocumentation documentation = annotation.Items.OfType<XmlSchemaDocumentation>().FirstOrDefault();
			if (documentation == null || documentation.Markup == null || documentation.Markup.Length == 0)
			{
				return String.Empty;
			}

			return documentation.Markup[0].InnerText;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
			XmlSchemaAnnotated schemaObject = (XmlSchemaAnnotated)((IXmlSchemaObjectTreeNode)component).SchemaObject;

			string docText = String.Empty;
			if (value != null)
			{
				docText = value.ToString();
			}

			// Null or empty text removes the whole annotation, including any appinfo it held.
			if (String.IsNullOrEmpty(docText))
			{
				schemaObject.Annotation = null;
				return;
			}

			// A non-empty value replaces the annotation with a new one that holds a single
			// documentation item, so every item on the old annotation is discarded.
			XmlSchemaAnnotation annotation = new XmlSchemaAnnotation();
			schemaObject.Annotation = annotation;
			XmlSchemaDocumentation documentation = new XmlSchemaDocumentation();
			annotation.Items.Add(documentation);
			documentation.Markup = TextToNodeArray(docText);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		#endregion
		
		#region Utility methods

		/// <summary>
		/// A new XmlDocument is created only to own the single text node.
		/// </summary>
		private static XmlNode[] TextToNodeArray(string text)
		{
			XmlDocument doc = new XmlDocument();
			return new XmlNode[]{doc.CreateTextNode(text)};
		}

		#endregion
	}

	/// <summary>
	/// Min Occurs row. Input is checked as an unsigned number before it is stored as
	/// MinOccursString.
	/// </summary>
	internal sealed class XmlSchemaMinOccursPropertyDescription : PropertyDescriptor
	{
		#region Construction

		internal XmlSchemaMinOccursPropertyDescription(ReadOnlyAttribute readOnlyAttr)
			: this(new Attribute[] { Cm.GeneralCategory, new EditorAttribute(typeof(XmlSchemaMinOccursWebUITypeEditor), typeof(IWebUITypeEditor)), readOnlyAttr })
		{
		}

		internal XmlSchemaMinOccursPropertyDescription(Attribute[] attributes)
			: base("Min Occurs", attributes)
		{
		}
		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return false; }
		}

		public override bool IsReadOnly
		{
			get
			{
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				return (readOnlyAttribute != null) && readOnlyAttribute.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get { return typeof(XmlSchemaObject); }
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

		#endregion
		
		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			XmlSchemaObject componentSchemaObject = ((IXmlSchemaObjectTreeNode)component).SchemaObject;
			// Particles expose MinOccursString; any other schema object shows an empty string.
			if (componentSchemaObject is XmlSchemaParticle)
			{
				return ((XmlSchemaParticle)componentSchemaObject).MinOccursString;
			}
			if (componentSchemaObject is XmlSchemaElement)
			{
				return ((XmlSchemaElement)componentSchemaObject).MinOccursString;
			}
			return String.Empty;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// The value is converted to text with ToString, so non-string input such as a number is
		/// accepted.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			string propertyValue = null;
			if (value != null)
			{
				propertyValue = value.ToString();
			}

			// For example, "3" is stored as "3"; "-1" and "abc" fail the unsigned parse and become
			// null; "" becomes null.
			if (propertyValue != null)
			{
				if(propertyValue.Length > 0)
				{
					propertyValue = propertyValue.ToLower();
					uint val;
					if (!UInt32.TryParse(propertyValue, out val) || val == 0)
					{
						propertyValue = null;
					}
				}
				else
				{
					propertyValue = null;
				}
			}

			// An object that is not a particle is left unchanged.
			var schemaObject = ((IXmlSchemaObjectTreeNode) component).SchemaObject;
			if (schemaObject is XmlSchemaParticle)
			{
				((XmlSchemaParticle)schemaObject).MinOccursString = propertyValue;
			}
			else if (schemaObject is XmlSchemaElement)
			{
				((XmlSchemaElement)schemaObject).MinOccursString = propertyValue;
			}
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		#endregion

		#region Utility methods

		private static XmlNode[] TextToNodeArray(string text)
		{
			XmlDocument doc = new XmlDocument();
			return new XmlNode[]{doc.CreateTextNode(text)};
		}

		#endregion
	}

	/// <summary>
	/// Max Occurs row. It works like Min Occurs but also accepts the word unbounded, and an all
	/// group can keep only "1".
	/// </summary>
	internal sealed class XmlSchemaMaxOccursPropertyDescription : PropertyDescriptor
	{
		#region Construction

		internal XmlSchemaMaxOccursPropertyDescription(ReadOnlyAttribute readOnlyAttr)
			: this(new Attribute[] { Cm.GeneralCategory, new EditorAttribute(typeof(XmlSchemaMaxOccursWebUITypeEditor), typeof(IWebUITypeEditor)), readOnlyAttr })
		{
		}

		internal XmlSchemaMaxOccursPropertyDescription(Attribute[] attributes)
			: base("Max Occurs", attributes)
		{
		}
		#endregion
		
		#region Properties

		public override bool DesignTimeOnly
		{
			get { return false; }
		}

		public override bool IsReadOnly
		{
			get
			{
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				return (readOnlyAttribute != null) && readOnlyAttribute.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get { return typeof(XmlSchemaObject); }
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

		#endregion
		
		#region PropertyDescriptor

		public override object GetValue(object component)
		{
			XmlSchemaObject componentSchemaObject = ((IXmlSchemaObjectTreeNode)component).SchemaObject;
			if (componentSchemaObject is XmlSchemaParticle)
			{
				return ((XmlSchemaParticle)componentSchemaObject).MaxOccursString;
			}
			if (componentSchemaObject is XmlSchemaElement)
			{
				return ((XmlSchemaElement)componentSchemaObject).MaxOccursString;
			}
			return String.Empty;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
			string propertyValue = null;
			if (value != null)
			{
				propertyValue =  value.ToString();
			}
			// Empty input is treated the same as null.
			if (propertyValue != null && propertyValue.Length == 0)
			{
				propertyValue = null;
			}

			if (propertyValue != null && propertyValue.Length > 0)
			{
				// Lowercasing lets "Unbounded" or "UNBOUNDED" match, and the value is then stored
				// in lowercase.
				propertyValue = propertyValue.ToLower();
				if (propertyValue != "unbounded")
				{
					uint val;
					// Any other text must parse as an unsigned 32-bit number: "5" is kept, while
					// "-2" or "many" becomes null.
					if (!UInt32.TryParse(propertyValue, out val) || val == 0)
					{
						propertyValue = null;
					}
				}
			}

			var schemaObject = ((IXmlSchemaObjectTreeNode)component).SchemaObject;
			if (schemaObject is XmlSchemaParticle)
			{
				var particle = (XmlSchemaParticle) schemaObject;
				// An xs:all particle keeps only "1". Any other value, "unbounded" included, is
				// replaced by null before it is stored.
				if (particle is XmlSchemaAll && propertyValue != null && propertyValue.Length > 0 && propertyValue != "1")
				{
					propertyValue = null;
				}
				particle.MaxOccursString = propertyValue;
			}
			else if (schemaObject is XmlSchemaElement)
			{
				((XmlSchemaElement)schemaObject).MinOccursString = propertyValue;
			}
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		#endregion
		
		#region Utility methods

		private static XmlNode[] TextToNodeArray(string text)
		{
			var doc = new XmlDocument();
			return new XmlNode[]{doc.CreateTextNode(text)};
		}

		#endregion
	}
	#endregion

}
