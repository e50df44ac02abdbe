/*
 * Tree node for an xs:sequence compositor that shows a fixed "<sequence>" label and its icon. Its
 * children and actions come from XmlSchemaGroupBaseTreeNode.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System.Xml.Schema;

    public class XmlSchemaSequenceTreeNode : XmlSchemaGroupBaseTreeNode
    {
        public XmlSchemaSequenceTreeNode(XmlSchemaTreeView owner, XmlSchemaSequence schemaObject)
            : base(owner, schemaObject)
        {
            // Written as HTML entities because the node text is emitted into markup, where raw
            // angle brackets would be read as a tag.
            Text = "&lt;sequence&gt;";
        }

        protected override string ImageName
        {
            get { return "XSDSequence.png"; }
        }
    }
}
