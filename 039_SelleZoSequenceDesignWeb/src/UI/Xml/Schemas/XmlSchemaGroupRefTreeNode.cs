using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas {
	/// <summary>
	/// Represents a <see cref="XmlSchemaGroupRef"/> in the TreeView control.
	/// </summary>
	public class XmlSchemaGroupRefTreeNode : XmlSchemaObjectTreeNode<XmlSchemaGroupRef> {
		
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlSchemaGroupRefTreeNode"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="XmlSchemaTreeView"/> which owns this node.</param>
		/// <param name="schemaObject">The <see cref="XmlSchemaGroupRef"/> to represent with this node.</param>
		public XmlSchemaGroupRefTreeNode(XmlSchemaTreeView owner, XmlSchemaGroupRef schemaObject)
			:base(owner, schemaObject, false) {
		}
		
		/// <summary>
		/// Returns the image name which will be displayed within this <see cref="XmlSchemaGroupRefTreeNode"/>. The image should be in the embedded resources under "SelleZo.Sequence.Design.Web.UI.Xml.Schemas.Images" namespace.
		/// </summary>
		protected override string ImageName {
			get {
				return "XSDGroupRef.png";
			}
		}
		
		/// <summary>
		/// Initializes this node.
		/// </summary>
		protected override void Init() {
			base.Init();
			
			string name = "&lt;ref&gt;";
			XmlSchemaGroupRef xmlSchemaGroupRef = SchemaObject;
			
			if(!xmlSchemaGroupRef.RefName.IsEmpty) {
				// Names are resolved against the group reference itself, so its namespace prefixes
				// apply.
				string refName = XsdUtil.GetNameFromQualifiedName(xmlSchemaGroupRef.RefName, xmlSchemaGroupRef);
				if (!string.IsNullOrEmpty(refName)) {
					// With an empty or unresolved RefName the label stays just the ref marker.
					name = name + " :" + refName;
				}
			}
			
			Text = name;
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
			action = XmlSchemaObjectTreeNodeAction.Delete;
		}
	}
}
