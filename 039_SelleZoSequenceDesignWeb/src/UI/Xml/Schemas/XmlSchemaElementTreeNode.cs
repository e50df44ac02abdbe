using System;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas {
	
	/// <summary>
	/// Represents a <see cref="XmlSchemaElement"/> in the TreeView control.
	/// </summary>
	public class XmlSchemaElementTreeNode : XmlSchemaObjectTreeNode<XmlSchemaElement> {
		
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlSchemaElementTreeNode"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="XmlSchemaTreeView"/> which owns this node.</param>
		/// <param name="schemaObject">The <see cref="XmlSchemaElement"/> to represent with this node.</param>
		public XmlSchemaElementTreeNode(XmlSchemaTreeView owner, XmlSchemaElement schemaObject)
			:base(owner, schemaObject, false) {
		}
		
		/// <summary>
		/// Returns the image name which will be displayed within this <see cref="XmlSchemaElementTreeNode"/>. The image should be in the embedded resources under "SelleZo.Sequence.Design.Web.UI.Xml.Schemas.Images" namespace.
		/// </summary>
		protected override string ImageName {
			// An element that refers to another by RefName gets the reference icon, whatever its
			// type settings.
			get {
				if (!SchemaObject.RefName.IsEmpty) {
					return "XSDElementRef.png";
				}
				
				return "XSDElement.png";
			}
		}
		
		/// <summary>
		/// Specifies the rename mode for this node.
		/// </summary>
		public override XmlSchemaObjectTreeNodeEditMode EditMode {
			get {
				return XmlSchemaObjectTreeNodeEditMode.NameAndType;
			}
		}
		
		/// <summary>
		/// Initializes this node.
		/// </summary>
		protected override void Init() {
			base.Init();
			
			XmlSchemaElement element = SchemaObject;
			
			
			// A reference shows only the referenced local name; the type lookup below is skipped
			// because a ref carries no type of its own.
			if (!element.RefName.IsEmpty) {
				Text = "&lt;ref&gt; : " + element.RefName.Name;
				return;
			}
			
			string typeName = null;
			XmlSchemaType schemaType = element.SchemaType;
			string name = element.Name;
			
			if(schemaType != null) {
				// this is an inline declaration, thus it is either simple or complex type
				if(schemaType is XmlSchemaComplexType) {
					// Only an inline complex type has children to show, so only it enables
					// on-demand population; an inline simple type is folded into the label
					// instead.
					PopulateOnDemand = true;
				} else {
					XmlSchemaSimpleType xmlSchemaSimpleType = (XmlSchemaSimpleType)schemaType;
					typeName = XsdUtil.GetXmlSchemaSimpleTypeTypeName(xmlSchemaSimpleType, Owner.XmlSchema);
				}
			}
			
			// The named type is used only when the inline simple type gave no name, so an inline
			// declaration wins over SchemaTypeName.
			if (string.IsNullOrEmpty(typeName) && !element.SchemaTypeName.IsEmpty) {
				typeName = XsdUtil.GetNameFromQualifiedName(element.SchemaTypeName, Owner.XmlSchema);
			}
			
			if (!string.IsNullOrEmpty(typeName)) {
				name += " :" + typeName;
			}
			
			// Name is null for an unnamed element, giving an empty label rather than a null Text.
			Text = name ?? string.Empty;
		}
		
		/// <summary>
		/// Sets the supported actions for this node.
		/// </summary>
		/// <param name="action">Nodes associated action.</param>
		protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action) {
			XmlSchemaElement element = SchemaObject;
			
			//has ref
			if (!element.RefName.IsEmpty) {
				// A reference may only be deleted; adding content would edit the referenced
				// declaration.
				action = XmlSchemaObjectTreeNodeAction.Delete;
				return;
			}
			
			XmlSchemaType schemaType = element.SchemaType;
			
			//has inline declaration
			if(schemaType != null) {
				
				XmlSchemaComplexType xmlSchemaComplexType = schemaType as XmlSchemaComplexType;
				//complex type
				if(xmlSchemaComplexType != null) {
					// An inline complex type that already has a particle cannot take another
					// compositor, so only attribute actions remain; one without a particle falls
					// through to the full set.
					if(xmlSchemaComplexType.Particle != null) {
						action = XmlSchemaObjectTreeNodeAction.Delete | XmlSchemaObjectTreeNodeAction.AddAttribute | XmlSchemaObjectTreeNodeAction.AddAnyAttribute;
						return;
					}
				} else if(schemaType is XmlSchemaSimpleType) {
					action = XmlSchemaObjectTreeNodeAction.Delete;
					return;
				}
			}

			// Reached for elements with no inline type, a named type, or an inline complex type
			// still lacking a particle.
			action = XmlSchemaObjectTreeNodeAction.Delete
				| XmlSchemaObjectTreeNodeAction.AddAttribute
				| XmlSchemaObjectTreeNodeAction.AddAnyAttribute
				| XmlSchemaObjectTreeNodeAction.AddAll
				| XmlSchemaObjectTreeNodeAction.AddChoice
				| XmlSchemaObjectTreeNodeAction.AddSequence;
		}
		
		/// <summary>
		/// Populates the specified TreeNodeCollection.
		/// </summary>
		/// <param name="coll">The TreeNodeCollection to populate.</param>
		public override void PopulateTo(TreeNodeCollection coll) {
			// Only an inline complex type is expanded; named and simple types yield no children.
			XmlSchemaObject schemaObject = SchemaObject.SchemaType;
			XmlSchemaComplexType xmlSchemaComplexType = schemaObject as XmlSchemaComplexType;
			if (xmlSchemaComplexType != null) {
				new XmlSchemaComplexTypeTreeNode(Owner, (XmlSchemaComplexType)schemaObject).PopulateTo(coll);
			}
		}
		
		/// <summary>
		/// Adds a <see cref="IXmlSchemaObjectTreeNode"/> child to this node.
		/// </summary>
		/// <param name="schemaObjectType">The <see cref="IXmlSchemaObjectTreeNode"/> child type to add.</param>
		/// <param name="treeNode"><see cref="IXmlSchemaObjectTreeNode"/> child which was added to this node.</param>
		public override void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode) {
			treeNode = XsdUtil.CreateNewXmlSchemaObjectTreeNode(schemaObjectType, this, Owner);
			XmlSchemaElement element = SchemaObject;
			XmlSchemaAnnotated childSchemaObject = (XmlSchemaAnnotated)treeNode.SchemaObject;
			XmlSchemaComplexType xmlSchemaComplexType = element.SchemaType as XmlSchemaComplexType;
			
			// Adding a child to an element without an inline complex type creates one, replacing
			// any inline simple type.
			if (xmlSchemaComplexType == null) {
				xmlSchemaComplexType = new XmlSchemaComplexType();
				element.SchemaType = xmlSchemaComplexType;
			}
			
			// The first node created above is discarded; the complex type node makes and attaches
			// the child returned through treeNode.
			new XmlSchemaComplexTypeTreeNode(Owner, xmlSchemaComplexType).AddChild(schemaObjectType, out treeNode);
			
			//reset the type name
			element.SchemaTypeName = XmlQualifiedName.Empty;
		}
		
		/// <summary>
		/// Removes a <see cref="IXmlSchemaObjectTreeNode"/> child from this node.
		/// </summary>
		/// <param name="node"><see cref="IXmlSchemaObjectTreeNode"/> child to remove from this node.</param>
		public override void RemoveChild(IXmlSchemaObjectTreeNode node) {
			XmlSchemaElement element = SchemaObject;
			XmlSchemaAnnotated childSchemaObject = (XmlSchemaAnnotated)node.SchemaObject;
			XmlSchemaComplexType xmlSchemaComplexType = element.SchemaType as XmlSchemaComplexType;
			
			if (xmlSchemaComplexType == null) {
				return;
			}
			
			new XmlSchemaComplexTypeTreeNode(Owner, xmlSchemaComplexType).RemoveChild(node);
			
			// When the last particle and attribute are removed, the empty inline type is dropped
			// so the element does not keep a blank complexType.
			if (xmlSchemaComplexType.Particle == null
			    && xmlSchemaComplexType.AnyAttribute == null
			    && xmlSchemaComplexType.Attributes.Count == 0) {
				element.SchemaType = null;
			}
		}
	}
}
