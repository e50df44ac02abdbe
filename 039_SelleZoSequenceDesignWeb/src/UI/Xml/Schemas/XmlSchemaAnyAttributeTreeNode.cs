/*
 * Tree node for an xs:anyAttribute wildcard: a leaf with a fixed icon and label whose only
 * supported action is deletion.
 */
using System.Xml;
using System.Xml.Schema;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public class XmlSchemaAnyAttributeTreeNode : XmlSchemaObjectTreeNode<XmlSchemaAnyAttribute>
	{
        #region Constructors

        public XmlSchemaAnyAttributeTreeNode(XmlSchemaTreeView owner, XmlSchemaAnyAttribute schemaObject) : base(owner, schemaObject, false) {
		}
        #endregion

        #region Properties

        protected override string ImageName
		{
			get { return "XSDAnyAttribute.png"; }
		}
        #endregion

        #region Methods

        protected override void Init()
		{
			base.Init();
			// This label is the same one the xs:any node uses, so only the icon tells the two
			// wildcards apart in the tree.
			Text = "&lt;any&gt;";
		}

        protected override void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
            // Overwrites the incoming flags; no add action is set.
            action = XmlSchemaObjectTreeNodeAction.Delete;
        }
        #endregion
    }
}
