/*
 * Adds an XmlHttpPanel action list to the container designer's inherited smart-tag lists. That
 * list reuses the base RadWebControl items, with the skin chooser turned off and the product name
 * set to XmlHttpPanel.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadXmlHttpPanelDesigner : ContainerControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection lists = new DesignerActionListCollection();
                lists.AddRange(base.ActionLists);
                lists.Add(new RadXmlHttpPanelDesignerActionList(this, base.Component));
                return lists;
            }
        }
    }

    class RadXmlHttpPanelDesignerActionList : RadWebControlDesignerActionList
    {
        private RadXmlHttpPanelDesigner _designer;

        public RadXmlHttpPanelDesignerActionList(RadXmlHttpPanelDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        /// <summary>
        /// Returns false so that the base list's skin chooser is turned off for this panel.
        /// </summary>
        protected override bool EnableSkinChooser
        {
            get
            {
                return false;
            }
        }

        protected override string ProductName
        {
            get
            {
                return "XmlHttpPanel";
            }
        }
    }
}
