/*
 * Tree node for an xs:any element wildcard: a leaf with a fixed icon and label whose only
 * supported action is deletion.
 */
using System.Xml;
using System.Xml.Schema;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public class XmlSchemaAnyTreeNode : XmlSchemaObjectTreeNode<XmlSchemaAny>
	{
        #region Constructors
        public XmlSchemaAnyTreeNode(XmlSchemaTreeView owner, XmlSchemaAny schemaObject) : base (owner, schemaObject, false) {
		}

        #endregion

        #region Properties

        protected override string ImageName
		{
			get { return "XSDAny.png"; }
		}
        #endregion

        #region Methods

        protected override void Init()
		{
			base.Init();
			// The tag is entity-escaped so the rendered label reads as text.
			Text = "&lt;any&gt;";
		}

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            // Replaces the incoming flags with Delete alone.
            action = XmlSchemaObjectTreeNodeAction.Delete;
        }
        #endregion
    }
}
