/*
 * Keeps the ribbon bar's selected tab index and quick access toolbar switch in ViewState, passing
 * 0 and false as the defaults to GetViewStateValue.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A ribbon bar of tabs, groups and buttons.</summary>
    [EmbeddedSkin("RibbonBar")]
    public class RadRibbonBar : RadWebControl
    {
        public virtual int SelectedTabIndex
        {
            get { return GetViewStateValue("SelectedTabIndex", 0); }
            set { ViewState["SelectedTabIndex"] = value; }
        }

        public virtual bool EnableQuickAccessToolbar
        {
            // Off unless set to true.
            get { return GetViewStateValue("EnableQuickAccessToolbar", false); }
            set { ViewState["EnableQuickAccessToolbar"] = value; }
        }
    }
}
