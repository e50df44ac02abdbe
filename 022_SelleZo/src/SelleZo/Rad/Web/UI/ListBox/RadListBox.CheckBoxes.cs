using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Whether the list box shows a check box on each item, and one that checks them all.</summary>
    public partial class RadListBox
    {
        public virtual bool CheckBoxes
        {
            get { return GetViewStateValue("CheckBoxes", false); }
            set { ViewState["CheckBoxes"] = value; }
        }

        public virtual bool ShowCheckAll
        {
            get { return GetViewStateValue("ShowCheckAll", false); }
            set { ViewState["ShowCheckAll"] = value; }
        }
    }
}
