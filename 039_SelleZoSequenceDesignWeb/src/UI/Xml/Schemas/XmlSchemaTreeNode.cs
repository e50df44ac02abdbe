/*
 * Tree node for the root of an XmlSchema, labelled "<schema root>" with the value SchemaRoot. Its
 * children come from XsdUtil.PopulateSchema, and it permits adding elements, groups, attributes,
 * attribute groups, simple types and complex types. Adding or removing a child edits the schema's
 * Items collection directly.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Xml.Schema;


namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaTreeNode : XmlSchemaObjectTreeNode<XmlSchema>
    {
        public XmlSchemaTreeNode(XmlSchemaTreeView owner, XmlSchema schemaObject)
            : base(owner, schemaObject, false)
        {
        }

        protected override void Init()
        {
            base.Init();
            // The angle brackets are written as HTML entities so they show as literal text in the
            // rendered tree.
            Text = "&lt;schema root&gt;";
            Value = "SchemaRoot";
        }

        public override void PopulateTo(TreeNodeCollection coll)
        {
            XsdUtil.PopulateSchema(SchemaObject, Owner, coll);
        }

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            action = XmlSchemaObjectTreeNodeAction.AddElement | 
                     XmlSchemaObjectTreeNodeAction.AddGroup | 
                     XmlSchemaObjectTreeNodeAction.AddAttribute | 
                     XmlSchemaObjectTreeNodeAction.AddAttributeGroup |
                     XmlSchemaObjectTreeNodeAction.AddSimpleType | 
                     XmlSchemaObjectTreeNodeAction.AddComplexType;
        }
        
        public override void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode)
        {
            treeNode = XsdUtil.CreateNewXmlSchemaObjectTreeNode(schemaObjectType, this, Owner);
            // The new object is appended to Items, so it becomes part of the schema itself and not
            // only of the tree.
            SchemaObject.Items.Add(treeNode.SchemaObject);
        }

        public override void RemoveChild(IXmlSchemaObjectTreeNode node)
        {
            SchemaObject.Items.Remove( node.SchemaObject);
        }
    }
}
