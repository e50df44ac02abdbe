using System;
using System.Web.UI.WebControls;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas {
	
	/// <summary>
	/// Represents a <see cref="XmlSchemaGroup"/> in the TreeView control.
	/// </summary>
	public class XmlSchemaGroupTreeNode : XmlSchemaObjectTreeNode<XmlSchemaGroup> {
		
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlSchemaGroupTreeNode"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="XmlSchemaTreeView"/> which owns this node.</param>
		/// <param name="schemaObject">The <see cref="XmlSchemaGroup"/> to represent with this node.</param>
		public XmlSchemaGroupTreeNode(XmlSchemaTreeView owner, XmlSchemaGroup schemaObject)
			:base(owner, schemaObject, false) {
		}

		/// <summary>
		/// Returns the image name which will be displayed within this <see cref="XmlSchemaGroupTreeNode"/>. The image should be in the embedded resources under "SelleZo.Sequence.Design.Web.UI.Xml.Schemas.Images" namespace.
		/// </summary>
		protected override string ImageName {
			get {
				return "XSDGroup.png";
			}
		}
		
		/// <summary>
		/// Specifies the rename mode for this node.
		/// </summary>
		public override XmlSchemaObjectTreeNodeEditMode EditMode {
			get {
				return XmlSchemaObjectTreeNodeEditMode.Name;
			}
		}
		
		/// <summary>
		/// Initializes this node.
		/// </summary>
		protected override void Init() {
			base.Init();
			Text = SchemaObject.Name ?? string.Empty;
			// A group holds at most one particle, so it expands only once that particle exists.
			PopulateOnDemand = SchemaObject.Particle != null;
		}
		
		/// <summary>
		/// Populates the specified TreeNodeCollection.
		/// </summary>
		/// <param name="coll">The TreeNodeCollection to populate.</param>
		public override void PopulateTo(TreeNodeCollection coll) {
			XsdUtil.PopulateParticle(SchemaObject.Particle, Owner, coll);
		}
		
		/// <summary>
		/// Sets the supported actions for this node.
		/// </summary>
		/// <param name="action">Nodes associated action.</param>
		protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action) {
			action = XmlSchemaObjectTreeNodeAction.None;
			
			// Compositor actions are offered only while the group has no particle, keeping it to a
			// single one.
			if (SchemaObject.Particle == null) {
				action = XmlSchemaObjectTreeNodeAction.AddAll
				         | XmlSchemaObjectTreeNodeAction.AddChoice
				         | XmlSchemaObjectTreeNodeAction.AddSequence;
			}
			
			// Delete is always allowed, with or without a particle.
			action = action | XmlSchemaObjectTreeNodeAction.Delete;
		}

		/// <summary>
		/// Adds a <see cref="IXmlSchemaObjectTreeNode"/> child to this node.
		/// </summary>
		/// <param name="schemaObjectType">The <see cref="IXmlSchemaObjectTreeNode"/> child type to add.</param>
		/// <param name="treeNode"><see cref="IXmlSchemaObjectTreeNode"/> child which was added to this node.</param>
		public override void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode) {
			treeNode = XsdUtil.CreateNewXmlSchemaObjectTreeNode(schemaObjectType, this, Owner);
			// The cast requires schemaObjectType to produce a compositor; any other type throws
			// here.
			SchemaObject.Particle = (XmlSchemaGroupBase)treeNode.SchemaObject;
		}
		
		/// <summary>
		/// Removes a <see cref="IXmlSchemaObjectTreeNode"/> child from this node.
		/// </summary>
		/// <param name="node"><see cref="IXmlSchemaObjectTreeNode"/> child to remove from this node.</param>
		public override void RemoveChild(IXmlSchemaObjectTreeNode node) {
			// The single particle is cleared whatever node is passed.
			SchemaObject.Particle = null;
		}
	}
}
