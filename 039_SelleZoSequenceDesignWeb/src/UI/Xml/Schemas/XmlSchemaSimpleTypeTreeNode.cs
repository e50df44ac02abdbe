/*
 * Tree node for a simple type that shows the type's name plus its type name and offers only
 * Delete.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System.Xml.Schema;

    public class XmlSchemaSimpleTypeTreeNode : XmlSchemaObjectTreeNode<XmlSchemaSimpleType>
    {
        public XmlSchemaSimpleTypeTreeNode(XmlSchemaTreeView owner, XmlSchemaSimpleType schemaObject)
            : base(owner, schemaObject)
        {
        }

        protected override string ImageName
        {
            get { return "XSDSimpleType.png"; }
        }

        /// <summary>
        /// Example: Name "Code" with type name "string" gives "Code :string". A null Name with
        /// "string" gives " :string". A null Name with no type name gives "".
        /// </summary>
        protected override void Init()
        {
            base.Init();

            var label = SchemaObject.Name;
            var typeName = XsdUtil.GetXmlSchemaSimpleTypeTypeName(SchemaObject, Owner.XmlSchema);

            if (!string.IsNullOrEmpty(typeName))
            {
                label += " :" + typeName;
            }

            Text = label ?? string.Empty;
        }

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            // Assigns rather than ORs, so Delete is the only action offered. The base class then
            // clears it if the node is read-only.
            action = XmlSchemaObjectTreeNodeAction.Delete;
        }
    }
}
