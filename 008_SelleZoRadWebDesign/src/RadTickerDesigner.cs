/*
 * Design-time support for a data-bound ticker: it keeps the control at a fixed size, adds the
 * ticker action list after the inherited lists, and renders placeholder markup in place of the
 * control.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadTickerDesigner : DataBoundControlDesigner
    {
        public override bool AllowResize
        {
            get 
            {
                return false;
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get 
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadTickerDesignerActionList(this, this.Component));
                return actionLists;
            }
        }

        public override string GetDesignTimeHtml()
        {
            try
            {
                // Any exception while building the placeholder becomes error markup instead of
                // reaching the designer host.
                return base.GetEmptyDesignTimeHtml();
            }
            catch (Exception ex)
            {
                return base.GetErrorDesignTimeHtml(ex);
            }
        }
    }
}
