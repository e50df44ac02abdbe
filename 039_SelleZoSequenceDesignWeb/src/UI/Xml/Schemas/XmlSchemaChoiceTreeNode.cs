/*
 * Shows an xs:choice compositor as a tree node with a fixed "<choice>" label and icon; all child
 * handling comes from the group base node.
 */
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaChoiceTreeNode : XmlSchemaGroupBaseTreeNode
    {
        public XmlSchemaChoiceTreeNode(XmlSchemaTreeView owner, XmlSchemaChoice schemaObject)
            : base(owner, schemaObject)
        {
            Text = "&lt;choice&gt;";
        }

        protected override string ImageName
        {
            get { return "XSDChoice.png"; }
        }
    }
}
