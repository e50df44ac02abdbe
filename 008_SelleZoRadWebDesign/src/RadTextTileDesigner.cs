/*
 * Adds the text-tile action list to the smart-tag actions that the base tile designer already
 * provides.
 */
namespace SelleZo.Rad.Web.Design
{
    using SelleZo.Rad.Web.UI;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public class RadTextTileDesigner : RadBaseTileDesigner
    {       

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // Builds a new collection on every read, with the inherited lists first and the
                // text-tile list appended last.
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);

                actionLists.Add(new RadTextTileDesignerActionList(this, base.Component));

                return actionLists;
            }
        }
    }
}
