/*
 * Shows one XSD attribute as a tree node. The icon and label tell a reference to a global
 * attribute apart from a local declaration, and the node offers only deletion.
 */
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaAttributeTreeNode : XmlSchemaObjectTreeNode<XmlSchemaAttribute>
    {
        public XmlSchemaAttributeTreeNode(XmlSchemaTreeView owner, XmlSchemaAttribute schemaObject)
            : base(owner, schemaObject, false)
        {
        }

        protected override string ImageName
        {
            get 
            { 
                // A non-empty RefName marks a reference, so the node gets the reference icon.
                return SchemaObject.RefName.IsEmpty ? "XSDAttribute.png" : "XSDAttributeRef.png"; 
            }
        }

        public override XmlSchemaObjectTreeNodeEditMode EditMode 
        {
            get { return XmlSchemaObjectTreeNodeEditMode.NameAndType; }
        }

        protected override void Init()
        {
            base.Init();

            var schemaObject = this.SchemaObject;

            if (!schemaObject.RefName.IsEmpty)
            {
                // A reference shows only the referenced name and no type is looked up. The angle
                // brackets are HTML-encoded because the text is rendered as markup.
                this.Text = "&lt;ref&gt; : " + schemaObject.RefName.Name;
                return;
            }

            var schemaType = schemaObject.SchemaType;
            var text = schemaObject.Name;
            var typeName = null as string;

            // An inline simple type wins, and SchemaTypeName is used only when that yields
            // nothing. For example, name "id" with type xs:string gives "id :" followed by the
            // resolved type name.
            if (schemaType != null)
                typeName = XsdUtil.GetXmlSchemaSimpleTypeTypeName(schemaType, this.Owner.XmlSchema);

            if (string.IsNullOrEmpty(typeName) && !schemaObject.SchemaTypeName.IsEmpty)
                typeName = XsdUtil.GetNameFromQualifiedName(schemaObject.SchemaTypeName, this.Owner.XmlSchema);

            if (!string.IsNullOrEmpty(typeName))
                text += " :" + typeName;

            // Guards against a null Name so the label is never null.
            this.Text = text ?? string.Empty;
        }

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            action = XmlSchemaObjectTreeNodeAction.Delete;
        }
    }
}
