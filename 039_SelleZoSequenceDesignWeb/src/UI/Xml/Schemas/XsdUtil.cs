/*
 * Gives the XML schema tree view its shared helpers. A fixed table maps the built-in XML Schema
 * types to their local names and is merged with the types of loaded schemas to build the list of
 * type choices. Name helpers find the owning XmlSchema by walking up the Parent chain, so a type
 * reference can be shown without its namespace where that namespace is implied. The Create and
 * Populate methods turn schema objects into the matching tree node classes and add them to a node
 * collection. ReadSchema parses schema text or a stream through the reader created by
 * XmlReaderUtil.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	/// <summary>
	/// Static class providing general XSD manipulation methods.
	/// </summary>
	static class XsdUtil
	{
		/// <summary>
		/// Keys are qualified names in the XML Schema namespace and values are their local names;
		/// the static constructor fills the table once, and every caller then shares it.
		/// </summary>
		static readonly Dictionary<XmlQualifiedName, string> builtInTypes;

		/// <summary>
		/// The static constructor runs once before the class is first used; Dictionary.Add throws
		/// on a repeated key, so adding a duplicate entry here would make the whole type fail to
		/// initialise.
		/// </summary>
		static XsdUtil()
		{
			const string namespaceUri = "http://www.w3.org/2001/XMLSchema";

			builtInTypes = new Dictionary<XmlQualifiedName, string>();
			builtInTypes.Add(new XmlQualifiedName("string", namespaceUri), "string");
			builtInTypes.Add(new XmlQualifiedName("long", namespaceUri), "long");
			builtInTypes.Add(new XmlQualifiedName("int", namespaceUri), "int");
			builtInTypes.Add(new XmlQualifiedName("short", namespaceUri), "short");
			builtInTypes.Add(new XmlQualifiedName("byte", namespaceUri), "byte");
			builtInTypes.Add(new XmlQualifiedName("boolean", namespaceUri), "boolean");
			builtInTypes.Add(new XmlQualifiedName("decimal", namespaceUri), "decimal");
			builtInTypes.Add(new XmlQualifiedName("float", namespaceUri), "float");
			builtInTypes.Add(new XmlQualifiedName("double", namespaceUri), "double");
			builtInTypes.Add(new XmlQualifiedName("duration", namespaceUri), "duration");
			builtInTypes.Add(new XmlQualifiedName("dateTime", namespaceUri), "dateTime");
			builtInTypes.Add(new XmlQualifiedName("gYearMonth", namespaceUri), "gYearMonth");
			builtInTypes.Add(new XmlQualifiedName("gYear", namespaceUri), "gYear");
			builtInTypes.Add(new XmlQualifiedName("gMonthDay", namespaceUri), "gMonthDay");
			builtInTypes.Add(new XmlQualifiedName("gDay", namespaceUri), "gDay");
			builtInTypes.Add(new XmlQualifiedName("gMonth", namespaceUri), "gMonth");
			builtInTypes.Add(new XmlQualifiedName("hexBinary", namespaceUri), "hexBinary");
			builtInTypes.Add(new XmlQualifiedName("base64Binary", namespaceUri), "base64Binary");
			builtInTypes.Add(new XmlQualifiedName("anyURI", namespaceUri), "anyURI");
			builtInTypes.Add(new XmlQualifiedName("QName", namespaceUri), "QName");
			builtInTypes.Add(new XmlQualifiedName("token", namespaceUri), "token");
			builtInTypes.Add(new XmlQualifiedName("normalizedString", namespaceUri), "normalizedString");
			builtInTypes.Add(new XmlQualifiedName("language", namespaceUri), "language");
			builtInTypes.Add(new XmlQualifiedName("NMTOKEN", namespaceUri), "NMTOKEN");
			builtInTypes.Add(new XmlQualifiedName("Name", namespaceUri), "Name");
			builtInTypes.Add(new XmlQualifiedName("NCName", namespaceUri), "NCName");
			builtInTypes.Add(new XmlQualifiedName("ID", namespaceUri), "ID");
			builtInTypes.Add(new XmlQualifiedName("IDREF", namespaceUri), "IDREF");
			builtInTypes.Add(new XmlQualifiedName("ENTITY", namespaceUri), "ENTITY");
			builtInTypes.Add(new XmlQualifiedName("integer", namespaceUri), "integer");
			builtInTypes.Add(new XmlQualifiedName("nonPositiveInteger", namespaceUri), "nonPositiveInteger");
			builtInTypes.Add(new XmlQualifiedName("negativeInteger", namespaceUri), "negativeInteger");
			builtInTypes.Add(new XmlQualifiedName("nonNegativeInteger", namespaceUri), "nonNegativeInteger");
			builtInTypes.Add(new XmlQualifiedName("unsignedLong", namespaceUri), "unsignedLong");
			builtInTypes.Add(new XmlQualifiedName("unsignedInt", namespaceUri), "unsignedInt");
			builtInTypes.Add(new XmlQualifiedName("unsignedShort", namespaceUri), "unsignedShort");
			builtInTypes.Add(new XmlQualifiedName("unsignedByte", namespaceUri), "unsignedByte");
			builtInTypes.Add(new XmlQualifiedName("positiveInteger", namespaceUri), "positiveInteger");
		}

		/// <summary>
		/// This returns the shared dictionary itself, not a copy, so changing it through the
		/// returned interface changes what every later caller sees.
		/// </summary>
		internal static IDictionary<XmlQualifiedName, string> GetBuiltInXmlSchemaObjectTypes()
		{
			return builtInTypes;
		}

		/// <summary>
		/// The HashSet removes repeats, so a name defined by both a built-in type and a loaded
		/// schema appears only once, and the order of the result is not defined. A null argument
		/// yields only the built-in names. XmlSchema.SchemaTypes is filled only when a schema is
		/// compiled, so an uncompiled schema adds nothing.
		/// </summary>
		internal static IEnumerable<XmlQualifiedName> GetXmlSchemaObjectTypes(XmlSchemas xmlSchemas)
		{
			var qualifiedNames = new HashSet<XmlQualifiedName>();
			qualifiedNames.UnionWith(builtInTypes.Keys);

			if (xmlSchemas != null)
			{
				foreach (XmlSchema xmlSchema in xmlSchemas)
				{
					qualifiedNames.UnionWith(xmlSchema.SchemaTypes.Names.OfType<XmlQualifiedName>());
				}
			}

			return qualifiedNames;
		}

		/// <summary>
		/// The name is written without its namespace when that namespace is the owning schema's
		/// target namespace or the XML Schema namespace; otherwise ToString gives "namespace:name".
		/// For example, {urn:a}Order in a schema whose target is urn:a gives "Order", and in any
		/// other schema gives "urn:a:Order". An empty name gives "". For a non-empty name,
		/// schemaObject must sit inside an XmlSchema, because xmlSchema is dereferenced without a
		/// check.
		/// </summary>
		internal static string GetNameFromQualifiedName(XmlQualifiedName name, XmlSchemaObject schemaObject)
		{
			XmlSchema xmlSchema = GetXmlSchema(schemaObject);
			if (!name.IsEmpty)
			{
				if (name.Namespace == xmlSchema.TargetNamespace || name.Namespace == "http://www.w3.org/2001/XMLSchema")
				{
					return name.Name;
				}
				return name.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// A simple type that is not attached to any schema yields an empty string here, before any
		/// name is resolved.
		/// </summary>
		internal static string GetXmlSchemaSimpleTypeTypeName(XmlSchemaSimpleType simpleType)
		{
			XmlSchema xmlSchema = GetXmlSchema(simpleType);
			if (xmlSchema == null)
			{
				return string.Empty;
			}
			return GetXmlSchemaSimpleTypeTypeName(simpleType, xmlSchema);
		}

		/// <summary>
		/// Passing the schema itself as the context works because GetXmlSchema returns an XmlSchema
		/// argument at once, without climbing further.
		/// </summary>
		internal static string GetXmlSchemaSimpleTypeTypeName(XmlSchemaSimpleType simpleType, XmlSchema schema)
		{
			XmlQualifiedName xmlSchemaSimpleTypeTypeQualifiedName = GetXmlSchemaSimpleTypeTypeQualifiedName(simpleType);
			if (!xmlSchemaSimpleTypeTypeQualifiedName.IsEmpty)
			{
				return GetNameFromQualifiedName(xmlSchemaSimpleTypeTypeQualifiedName, schema);
			}
			return string.Empty;
		}

		/// <summary>
		/// A restriction gives its base type and a list gives its item type; a union or missing
		/// content gives XmlQualifiedName.Empty, and so does a restriction or list whose type is
		/// declared inline, because the name property is then empty.
		/// </summary>
		internal static XmlQualifiedName GetXmlSchemaSimpleTypeTypeQualifiedName(XmlSchemaSimpleType simpleType)
		{
			if (simpleType.Content is XmlSchemaSimpleTypeRestriction)
			{
				XmlSchemaSimpleTypeRestriction simpleTypeRestriction = (XmlSchemaSimpleTypeRestriction)simpleType.Content;
				return simpleTypeRestriction.BaseTypeName;
			}
			else if (simpleType.Content is XmlSchemaSimpleTypeList)
			{
				XmlSchemaSimpleTypeList simpleTypeList = (XmlSchemaSimpleTypeList)simpleType.Content;
				return simpleTypeList.ItemTypeName;
			}
			return XmlQualifiedName.Empty;
		}

		internal static string GetXmlSchemaComplexTypeTypeName(XmlSchemaComplexType complexType)
		{
			XmlSchema xmlSchema = GetXmlSchema(complexType);
			if (xmlSchema == null)
			{
				return string.Empty;
			}
			return GetXmlSchemaComplexTypeTypeName(complexType, xmlSchema);
		}

		/// <summary>
		/// Only complex content is read, using the base type of its extension or restriction;
		/// simple content and types with no content model give an empty string.
		/// </summary>
		internal static string GetXmlSchemaComplexTypeTypeName(XmlSchemaComplexType complexType, XmlSchema schema)
		{
			XmlSchemaContentModel contentModel = complexType.ContentModel;
			if (contentModel is XmlSchemaComplexContent)
			{
				XmlSchemaComplexContent complexContent = (XmlSchemaComplexContent)contentModel;
				if (complexContent != null)
				{
					if (complexContent.Content is XmlSchemaComplexContentExtension)
					{
						return GetNameFromQualifiedName(((XmlSchemaComplexContentExtension)complexContent.Content).BaseTypeName, schema);
					}
					if (complexContent.Content is XmlSchemaComplexContentRestriction)
					{
						return GetNameFromQualifiedName(((XmlSchemaComplexContentRestriction)complexContent.Content).BaseTypeName, schema);
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds a fresh, empty schema object of the requested type and wraps it in the matching
		/// tree node. Under any parent that is not the schema root, an attribute group or group is
		/// created as its reference form instead, so for example adding a group inside a sequence
		/// yields an XmlSchemaGroupRef. The parent is read only for those two types. Types without
		/// a node class here return null, and Activator throws for a type that has no public
		/// parameterless constructor.
		/// </summary>
		internal static IXmlSchemaObjectTreeNode CreateNewXmlSchemaObjectTreeNode(System.Type xmlSchemaObjectType, IXmlSchemaObjectTreeNode parent, XmlSchemaTreeView tree)
		{
			if (xmlSchemaObjectType == typeof(XmlSchemaAttributeGroup) && !(parent.SchemaObject is XmlSchema))
			{
				xmlSchemaObjectType = typeof(XmlSchemaAttributeGroupRef);
			}
			if (xmlSchemaObjectType == typeof(XmlSchemaGroup) && !(parent.SchemaObject is XmlSchema))
			{
				xmlSchemaObjectType = typeof(XmlSchemaGroupRef);
			}
			XmlSchemaObject schemaObject = (XmlSchemaObject)System.Activator.CreateInstance(xmlSchemaObjectType);
			XmlSchemaAnnotated schemaObjectAnnotated = schemaObject as XmlSchemaAnnotated;
			if (schemaObjectAnnotated != null)
			{
				// Each annotated object starts with exactly one unhandled attribute, a new id from
				// the tree's generator; assigning the array replaces any attributes the object had
				// before.
				schemaObjectAnnotated.UnhandledAttributes = new XmlAttribute[] { tree.IdGenerator.NewIdAttribute() };
			}
			if (schemaObject is XmlSchemaElement)
			{
				return new XmlSchemaElementTreeNode(tree, (XmlSchemaElement)schemaObject);
			}
			else if (schemaObject is XmlSchemaGroup)
			{
				return new XmlSchemaGroupTreeNode(tree, (XmlSchemaGroup)schemaObject);
			}
			else if (schemaObject is XmlSchemaAny)
			{
				return new XmlSchemaAnyTreeNode(tree, (XmlSchemaAny)schemaObject);
			}
			else if (schemaObject is XmlSchemaAttribute)
			{
				return new XmlSchemaAttributeTreeNode(tree, (XmlSchemaAttribute)schemaObject);
			}
			else if (schemaObject is XmlSchemaAttributeGroup)
			{
				return new XmlSchemaAttributeGroupTreeNode(tree, (XmlSchemaAttributeGroup)schemaObject);
			}
			else if (schemaObject is XmlSchemaAnyAttribute)
			{
				return new XmlSchemaAnyAttributeTreeNode(tree, (XmlSchemaAnyAttribute)schemaObject);
			}
			else if (schemaObject is XmlSchemaAll)
			{
				return new XmlSchemaAllTreeNode(tree, (XmlSchemaAll)schemaObject);
			}
			else if (schemaObject is XmlSchemaChoice)
			{
				return new XmlSchemaChoiceTreeNode(tree, (XmlSchemaChoice)schemaObject);
			}
			else if (schemaObject is XmlSchemaSequence)
			{
				return new XmlSchemaSequenceTreeNode(tree, (XmlSchemaSequence)schemaObject);
			}
			else if (schemaObject is XmlSchemaSimpleType)
			{
				return new XmlSchemaSimpleTypeTreeNode(tree, (XmlSchemaSimpleType)schemaObject);
			}
			else if (schemaObject is XmlSchemaComplexType)
			{
				return new XmlSchemaComplexTypeTreeNode(tree, (XmlSchemaComplexType)schemaObject);
			}
			else if (schemaObject is XmlSchemaAttributeGroupRef)
			{
				return new XmlSchemaAttributeGroupRefTreeNode(tree, (XmlSchemaAttributeGroupRef)schemaObject);
			}
			else if (schemaObject is XmlSchemaGroupRef)
			{
				return new XmlSchemaGroupRefTreeNode(tree, (XmlSchemaGroupRef)schemaObject);
			}
			return null;
		}

		/// <summary>
		/// Adds one node for each top-level item of the schema, in schema order; items that
		/// CreateNode does not map, such as annotations or notations, are left out of the tree.
		/// </summary>
		internal static void PopulateSchema(XmlSchema schema, XmlSchemaTreeView tree, TreeNodeCollection coll)
		{
			foreach (XmlSchemaObject item in schema.Items)
			{
				TreeNode node = CreateNode(item, tree);
				if (node != null)
				{
					coll.Add(node);
				}
			}
		}

		/// <summary>
		/// Maps a schema object to its node class and returns null for any other kind, which the
		/// caller uses to skip the item; particles such as sequence or choice have no case here.
		/// </summary>
		internal static TreeNode CreateNode(XmlSchemaObject item, XmlSchemaTreeView tree)
		{
			TreeNode node = null;
			if (item is XmlSchemaElement)
			{
				node = new XmlSchemaElementTreeNode(tree, (XmlSchemaElement)item);
			}
			else if (item is XmlSchemaGroup)
			{
				node = new XmlSchemaGroupTreeNode(tree, (XmlSchemaGroup)item);
			}
			else if (item is XmlSchemaGroupRef)
			{
				node = new XmlSchemaGroupRefTreeNode(tree, (XmlSchemaGroupRef)item);
			}
			else if (item is XmlSchemaAny)
			{
				node = new XmlSchemaAnyTreeNode(tree, (XmlSchemaAny)item);
			}
			else if (item is XmlSchemaAttribute)
			{
				node = new XmlSchemaAttributeTreeNode(tree, (XmlSchemaAttribute)item);
			}
			else if (item is XmlSchemaAttributeGroup)
			{
				node = new XmlSchemaAttributeGroupTreeNode(tree, (XmlSchemaAttributeGroup)item);
			}
			else if (item is XmlSchemaComplexType)
			{
				node = new XmlSchemaComplexTypeTreeNode(tree, (XmlSchemaComplexType)item);
			}
			else if (item is XmlSchemaSimpleType)
			{
				node = new XmlSchemaSimpleTypeTreeNode(tree, (XmlSchemaSimpleType)item);
			}

			return node;
		}

		/// <summary>
		/// A complex type or group holds at most one top-level particle, so at most one node is
		/// added; null, and any particle kind other than these four, adds nothing.
		/// </summary>
		internal static void PopulateParticle(XmlSchemaParticle particle, XmlSchemaTreeView tree, TreeNodeCollection coll)
		{
			if (particle != null)
			{
				if (particle is XmlSchemaAll)
				{
					coll.Add(new XmlSchemaAllTreeNode(tree, (XmlSchemaAll)particle));
					return;
				}
				if (particle is XmlSchemaSequence)
				{
					coll.Add(new XmlSchemaSequenceTreeNode(tree, (XmlSchemaSequence)particle));
					return;
				}
				if (particle is XmlSchemaChoice)
				{
					coll.Add(new XmlSchemaChoiceTreeNode(tree, (XmlSchemaChoice)particle));
					return;
				}
				if (particle is XmlSchemaGroupRef)
				{
					coll.Add(new XmlSchemaGroupRefTreeNode(tree, (XmlSchemaGroupRef)particle));
				}
			}
		}

		/// <summary>
		/// Adds nodes only for elements, wildcards, choices and sequences inside the group, keeping
		/// their order; the continue skips every other kind of item so that no null node is added.
		/// </summary>
		internal static void PopulateGroup(XmlSchemaGroupBase group, XmlSchemaTreeView tree, TreeNodeCollection coll)
		{
			XmlSchemaObjectCollection items = group.Items;
			foreach (XmlSchemaObject item in items)
			{
				TreeNode node = null;
				if (item is XmlSchemaElement)
				{
					node = new XmlSchemaElementTreeNode(tree, (XmlSchemaElement)item);
				}
				else if (item is XmlSchemaAny)
				{
					node = new XmlSchemaAnyTreeNode(tree, (XmlSchemaAny)item);
				}
				else if (item is XmlSchemaChoice)
				{
					node = new XmlSchemaChoiceTreeNode(tree, (XmlSchemaChoice)item);
				}
				else if (item is XmlSchemaSequence)
				{
					node = new XmlSchemaSequenceTreeNode(tree, (XmlSchemaSequence)item);
				}
				else
				{
					continue;
				}
				coll.Add(node);
			}
		}

		/// <summary>
		/// The collection is expected to hold only attributes and attribute-group references: any
		/// other item reaches the cast to XmlSchemaAttributeGroupRef and throws
		/// InvalidCastException. A null collection adds nothing.
		/// </summary>
		internal static void PopulateAttributes(XmlSchemaObjectCollection attributes, XmlSchemaTreeView tree, TreeNodeCollection coll)
		{
			if (attributes != null)
			{
				foreach (XmlSchemaObject item in attributes)
				{
					if (item is XmlSchemaAttribute)
					{
						coll.Add(new XmlSchemaAttributeTreeNode(tree, (XmlSchemaAttribute)item));
					}
					else
					{
						coll.Add(new XmlSchemaAttributeGroupRefTreeNode(tree, (XmlSchemaAttributeGroupRef)item));
					}
				}
			}
		}

		/// <summary>
		/// A null wildcard, meaning the owner declares no anyAttribute, adds no node.
		/// </summary>
		internal static void PopulateAnyAttribute(XmlSchemaAnyAttribute anyAttribute, XmlSchemaTreeView tree, TreeNodeCollection coll)
		{
			if (anyAttribute != null)
			{
				coll.Add(new XmlSchemaAnyAttributeTreeNode(tree, anyAttribute));
			}
		}

		/// <summary>
		/// Climbs the Parent links from the object itself and returns the first XmlSchema found; it
		/// returns null for a null argument or for an object that is not attached to a schema.
		/// </summary>
		internal static XmlSchema GetXmlSchema(XmlSchemaObject schemaObject)
		{
			XmlSchemaObject parent = schemaObject;
			while (parent != null)
			{
				if (parent is XmlSchema)
				{
					return (XmlSchema)parent;
				}
				parent = parent.Parent;
			}
			return null;
		}

		/// <summary>
		/// QualifiedName on these classes is filled in by schema compilation, so an uncompiled
		/// object can return an empty name; any kind not listed here returns null rather than
		/// XmlQualifiedName.Empty.
		/// </summary>
		internal static XmlQualifiedName GetXmlSchemaObjectQualifiedName(XmlSchemaObject schemaObject)
		{
			if (schemaObject is XmlSchemaAttribute)
			{
				return ((XmlSchemaAttribute)schemaObject).QualifiedName;
			}
			if (schemaObject is XmlSchemaAttributeGroup)
			{
				return ((XmlSchemaAttributeGroup)schemaObject).QualifiedName;
			}
			if (schemaObject is XmlSchemaElement)
			{
				return ((XmlSchemaElement)schemaObject).QualifiedName;
			}
			if (schemaObject is XmlSchemaGroup)
			{
				return ((XmlSchemaGroup)schemaObject).QualifiedName;
			}
			if (schemaObject is XmlSchemaIdentityConstraint)
			{
				return ((XmlSchemaIdentityConstraint)schemaObject).QualifiedName;
			}
			if (schemaObject is XmlSchemaType)
			{
				return ((XmlSchemaType)schemaObject).QualifiedName;
			}
			return null;
		}

		/// <summary>
		/// The reader is disposed once parsing ends; because no validation handler is passed,
		/// XmlSchema.Read throws on a schema error instead of reporting it.
		/// </summary>
		internal static XmlSchema ReadSchema(string content)
		{
			using (XmlReader xrdr = SelleZo.Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(new System.IO.StringReader(content)))
			{
				return XmlSchema.Read(xrdr, null);
			}
		}

		/// <summary>
		/// Same as the string overload, except the schema is read from the stream.
		/// </summary>
		internal static XmlSchema ReadSchema(System.IO.Stream content)
		{
			using (XmlReader xrdr = SelleZo.Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(content))
			{
				return XmlSchema.Read(xrdr, null);
			}
		}
	}
}
