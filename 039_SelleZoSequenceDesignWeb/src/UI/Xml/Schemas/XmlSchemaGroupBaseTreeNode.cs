using System;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas {
	
	/// <summary>
	/// Represents a <see cref="XmlSchemaGroupBase"/> in the TreeView control.
	/// </summary>
	public abstract class XmlSchemaGroupBaseTreeNode : XmlSchemaObjectTreeNode<XmlSchemaGroupBase> {
		
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlSchemaGroupBaseTreeNode"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="XmlSchemaTreeView"/> which owns this node.</param>
		/// <param name="schemaObject">The <see cref="XmlSchemaObject"/> to represent with this node.</param>
		public XmlSchemaGroupBaseTreeNode(XmlSchemaTreeView owner, XmlSchemaGroupBase schemaObject)
			:base(owner, schemaObject, false) {
		}
		
		/// <summary>
		/// Initializes this node.
		/// </summary>
		protected override void Init() {
			base.Init();
			// Only an empty compositor shows no expand marker.
			PopulateOnDemand = SchemaObject.Items.Count > 0;
		}
		
		/// <summary>
		/// Populates the specified TreeNodeCollection.
		/// </summary>
		/// <param name="coll">The TreeNodeCollection to populate.</param>
		public override void PopulateTo(System.Web.UI.WebControls.TreeNodeCollection coll) {
			XsdUtil.PopulateGroup(SchemaObject, Owner, coll);
		}

		/// <summary>
		/// Sets the supported actions for this node.
		/// </summary>
		/// <param name="action">Nodes associated action.</param>
		protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action) {
			action = XmlSchemaObjectTreeNodeAction.Delete
				| XmlSchemaObjectTreeNodeAction.AddElement
				| XmlSchemaObjectTreeNodeAction.AddAny
				| XmlSchemaObjectTreeNodeAction.AddChoice
				| XmlSchemaObjectTreeNodeAction.AddSequence;
		}
		
		/// <summary>
		/// Adds a <see cref="IXmlSchemaObjectTreeNode"/> child to this node.
		/// </summary>
		/// <param name="schemaObjectType">The <see cref="IXmlSchemaObjectTreeNode"/> child type to add.</param>
		/// <param name="treeNode"><see cref="IXmlSchemaObjectTreeNode"/> child which was added to this node.</param>
		public override void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode) {
			// The new object is appended, so it becomes the last item of the compositor.
			treeNode = XsdUtil.CreateNewXmlSchemaObjectTreeNode(schemaObjectType, this, Owner);
			SchemaObject.Items.Add(treeNode.SchemaObject);
		}
		
		/// <summary>
		/// Removes a <see cref="IXmlSchemaObjectTreeNode"/> child from this node.
		/// </summary>
		/// <param name="node"><see cref="IXmlSchemaObjectTreeNode"/> child to remove from this node.</param>
		public override void RemoveChild(IXmlSchemaObjectTreeNode node) {
			// Remove matches by reference to the schema object held by the node.
			SchemaObject.Items.Remove(node.SchemaObject);
		}
	}
}
