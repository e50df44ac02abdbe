/*
 * Gives the splitter control a resizable container designer whose smart-tag panel shows the
 * inherited lists followed by the splitter's own action list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    internal class RadSplitterDesigner : ContainerControlDesigner
    {
        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                // Inherited lists are copied first, keeping them ahead of the splitter list in the
                // collection.
                actionLists.AddRange(base.ActionLists);
               actionLists.Add(new RadSplitterDesignerActionList(this, Component));
                return actionLists;
            }
        }
   }
}
