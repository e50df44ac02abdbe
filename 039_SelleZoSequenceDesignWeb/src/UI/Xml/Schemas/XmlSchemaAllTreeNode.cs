/*
 * Tree node for an xs:all compositor: it sets a fixed icon and label and offers only deletion and
 * adding elements, with everything else inherited from XmlSchemaGroupBaseTreeNode.
 */
using System.Xml;
using System.Xml.Schema;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public class XmlSchemaAllTreeNode : XmlSchemaGroupBaseTreeNode
	{
        #region Constructors

        public XmlSchemaAllTreeNode(XmlSchemaTreeView owner, XmlSchemaAll schemaObject) : base(owner, schemaObject) {
        }

        #endregion

        #region Properties

		protected override string ImageName
		{
			get { return "XSDAll.png"; }
		}
        #endregion

        #region Methods

        protected override void Init()
		{
			base.Init();
			// The angle brackets are written as HTML entities, so the label is text and not raw
			// markup.
			Text = "&lt;all&gt;";
		}

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            // Assigning replaces whatever flags were passed in, so these two actions are the only
            // ones offered.
            action = XmlSchemaObjectTreeNodeAction.Delete | XmlSchemaObjectTreeNodeAction.AddElement;
        }
        #endregion
    }
}
