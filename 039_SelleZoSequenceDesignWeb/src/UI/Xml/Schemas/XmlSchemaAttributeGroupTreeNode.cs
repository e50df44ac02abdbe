/*
 * Tree node for an attribute group definition: it lists the group's attributes and its optional
 * anyAttribute wildcard as children loaded on demand. AddChild and RemoveChild keep the schema
 * object in step with the tree. They route a wildcard to the single AnyAttribute slot and any
 * other object to the Attributes collection, which are the same two places PopulateTo reads from.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public class XmlSchemaAttributeGroupTreeNode : XmlSchemaObjectTreeNode<XmlSchemaAttributeGroup>
	{
        #region Constructors

        public XmlSchemaAttributeGroupTreeNode(XmlSchemaTreeView owner, XmlSchemaAttributeGroup schemaObject) : base(owner, schemaObject, false) {
		}
        #endregion

        #region Properties

        protected override string ImageName
		{
			get { return "XSDAttributeGroup.png"; }
		}

		public override XmlSchemaObjectTreeNodeEditMode EditMode
		{
			get
			{
				// Only a group whose parent is the schema root can be renamed; a group nested
				// anywhere else gets no editable field.
				return SchemaObject.Parent is XmlSchema ? XmlSchemaObjectTreeNodeEditMode.Name : XmlSchemaObjectTreeNodeEditMode.None;
			}
		}
        #endregion

        #region Methods

        protected override void Init()
		{
			base.Init();
			// The node is expandable only when there is something to load. A group with no
			// attributes and no wildcard shows no expand control.
			PopulateOnDemand = (SchemaObject.Attributes.Count > 0 || SchemaObject.AnyAttribute != null);
			// A null name falls back to an empty label.
			Text = SchemaObject.Name ?? String.Empty;
		}


		public override void PopulateTo(TreeNodeCollection coll)
		{
			// Attributes are populated before the wildcard.
			XsdUtil.PopulateAttributes(SchemaObject.Attributes, Owner, coll);
			XsdUtil.PopulateAnyAttribute(SchemaObject.AnyAttribute, Owner, coll);
		}

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            action = XmlSchemaObjectTreeNodeAction.Delete | XmlSchemaObjectTreeNodeAction.AddAttribute | XmlSchemaObjectTreeNodeAction.AddAnyAttribute;
        }

        public override void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode)
        {
            // XsdUtil creates the new tree node together with its schema object; that object is
            // then attached to this group according to its type.
            treeNode = XsdUtil.CreateNewXmlSchemaObjectTreeNode(schemaObjectType, this, this.Owner);
            XmlSchemaObject xso = treeNode.SchemaObject;
            if (xso is XmlSchemaAnyAttribute)
            {
                // The group has a single wildcard slot, so adding a second wildcard replaces the
                // first and does not append it.
                this.SchemaObject.AnyAttribute = (XmlSchemaAnyAttribute)xso;
            }
            else
            {
                this.SchemaObject.Attributes.Add(xso);
            }
        }

        public override void RemoveChild(IXmlSchemaObjectTreeNode node)
        {
            XmlSchemaObject xso = node.SchemaObject;
            if (xso is XmlSchemaAnyAttribute)
            {
                // Clears the slot without comparing it to the node's object, because the group
                // holds only one wildcard.
                this.SchemaObject.AnyAttribute = null;
            }
            else
            {
                this.SchemaObject.Attributes.Remove(xso);
            }
        }
        #endregion
    }
}
