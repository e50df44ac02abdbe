/*
 * Tree node for a reference to an attribute group: Init builds its label from the referenced
 * qualified name, and deletion is its only action.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public class XmlSchemaAttributeGroupRefTreeNode : XmlSchemaObjectTreeNode<XmlSchemaAttributeGroupRef>
    {
        #region Constructors

        public XmlSchemaAttributeGroupRefTreeNode(XmlSchemaTreeView owner, XmlSchemaAttributeGroupRef schemaObject) : base(owner, schemaObject, false) {
		}

        #endregion

        #region Properties

        protected override string ImageName
		{
			get { return "XSDAttributeGroupRef.png"; }
		}

        #endregion

        #region Methods

        protected override void Init()
		{
			base.Init();
			// Starts from the bare tag. The name is appended only when RefName is set and XsdUtil
			// returns a non-empty name, so an empty or unresolved reference still shows just the
			// tag.
			string text = "&lt;ref&gt;";
			XmlSchemaAttributeGroupRef schemaObject = SchemaObject;
			if (!schemaObject.RefName.IsEmpty)
			{
				string name = XsdUtil.GetNameFromQualifiedName(schemaObject.RefName, schemaObject);
				if (!String.IsNullOrEmpty(name))
				{
					// For example, a reference that resolves to "tns:Common" gives "&lt;ref&gt;
					// :tns:Common".
					text += " :"+name;
				}
			}
			// Set after base.Init has run, so this value is the one that remains.
			Text = text;
		}

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            // Overwrites the incoming flags so deletion is the only action.
            action = XmlSchemaObjectTreeNodeAction.Delete;
        }

        #endregion
    }
}
