/*
 * Shows an XSD complex type as a tree node labelled with its name and type. Its children are its
 * particle, attributes and anyAttribute, loaded on demand. Adding or removing a child node writes
 * straight into the underlying complex type, placing each kind of schema object in its matching
 * slot.
 */
using System;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaComplexTypeTreeNode : XmlSchemaObjectTreeNode<XmlSchemaComplexType>
    {
        public XmlSchemaComplexTypeTreeNode(XmlSchemaTreeView owner, XmlSchemaComplexType schemaObject)
            : base(owner, schemaObject, false)
        {
        }

        protected override string ImageName
        {
            get { return "XSDComplexType.png"; }
        }

        public override XmlSchemaObjectTreeNodeEditMode EditMode 
        {
            get { return XmlSchemaObjectTreeNodeEditMode.Name; }
        }

        protected override void Init()
        {
            base.Init();

	         var itemName = SchemaObject.Name;
	         var typeName = XsdUtil.GetXmlSchemaComplexTypeTypeName(SchemaObject, Owner.XmlSchema);

	         if (!string.IsNullOrEmpty(typeName))
	            itemName += " :" + typeName;

	         Text = itemName ?? string.Empty;

	         // Marks the node expandable only when PopulateTo has something to add, so an empty
	         // type shows no expander.
	         PopulateOnDemand = SchemaObject.Particle != null || SchemaObject.Attributes.Count > 0 || SchemaObject.AnyAttribute != null;
        }

        public override void PopulateTo(TreeNodeCollection coll)
        {
            var sourceSchemaObject = SchemaObject;
            // The call order sets the child order in the tree: particle first, then attributes,
            // then anyAttribute.
            XsdUtil.PopulateParticle(sourceSchemaObject.Particle, Owner, coll);
            XsdUtil.PopulateAttributes(sourceSchemaObject.Attributes, Owner, coll);
            XsdUtil.PopulateAnyAttribute(sourceSchemaObject.AnyAttribute, Owner, coll);
        }

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            var sourceSchemaObject = SchemaObject;
            // A complex type holds a single particle, so once one exists the all, choice and
            // sequence actions are left out.
            if (sourceSchemaObject != null && sourceSchemaObject.Particle != null)
                action = XmlSchemaObjectTreeNodeAction.Delete | XmlSchemaObjectTreeNodeAction.AddAttribute | XmlSchemaObjectTreeNodeAction.AddAnyAttribute;
            else
                action = XmlSchemaObjectTreeNodeAction.Delete | XmlSchemaObjectTreeNodeAction.AddAttribute | XmlSchemaObjectTreeNodeAction.AddAnyAttribute | XmlSchemaObjectTreeNodeAction.AddAll | XmlSchemaObjectTreeNodeAction.AddChoice | XmlSchemaObjectTreeNodeAction.AddSequence;
        }

        public override void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode)
        {
            // The helper builds both the node and its schema object. The object is then attached
            // by kind; a type that matches none of the branches stays detached.
            treeNode = XsdUtil.CreateNewXmlSchemaObjectTreeNode(schemaObjectType, this, Owner);
            var schemaObject = treeNode.SchemaObject;

            if (schemaObject is XmlSchemaParticle)
                SchemaObject.Particle = (XmlSchemaParticle)schemaObject;
            else if (schemaObject is XmlSchemaAttribute || schemaObject is XmlSchemaAttributeGroupRef)
                SchemaObject.Attributes.Add(schemaObject);
            else if (schemaObject is XmlSchemaAnyAttribute)
                SchemaObject.AnyAttribute = (XmlSchemaAnyAttribute)schemaObject;
        }

        public override void RemoveChild(IXmlSchemaObjectTreeNode node)
        {
            var schemaObject = node.SchemaObject;

            // Any particle clears the single Particle slot, whichever compositor the node holds.
            if (schemaObject is XmlSchemaParticle)
                SchemaObject.Particle = null;
            else if (schemaObject is XmlSchemaAttribute || schemaObject is XmlSchemaAttributeGroupRef)
                SchemaObject.Attributes.Remove(schemaObject);
            else if (schemaObject is XmlSchemaAnyAttribute)
                SchemaObject.AnyAttribute = null;
        }
    }
}
