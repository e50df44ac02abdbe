using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A menu of items rendered as nested lists.</summary>
    public class RadMenu : RadWebControl
    {
        /// <summary>Whether the root items stand side by side or one under another.</summary>
        public virtual ItemFlow Flow
        {
            get { return GetViewStateValue("Flow", default(ItemFlow)); }
            set { ViewState["Flow"] = value; }
        }
    }
}
