/*
 * Declares the timing and display settings of the loading panel. Each setting is kept in ViewState
 * under its own name, so it persists across postbacks.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>When and how the loading panel shows over the updated controls.</summary>
    public partial class RadAjaxLoadingPanel
    {
        public virtual int InitialDelayTime
        {
            // Reads through GetViewStateValue with 0 as the given default; IsSticky follows the
            // same pattern with false.
            get { return GetViewStateValue("InitialDelayTime", 0); }
            // The setter does no range check, so any integer, including a negative one, is stored.
            set { ViewState["InitialDelayTime"] = value; }
        }

        public virtual int MinDisplayTime
        {
            get { return GetViewStateValue("MinDisplayTime", 0); }
            set { ViewState["MinDisplayTime"] = value; }
        }

        public virtual int Transparency
        {
            get { return GetViewStateValue("Transparency", 0); }
            set { ViewState["Transparency"] = value; }
        }

        public virtual bool IsSticky
        {
            get { return GetViewStateValue("IsSticky", false); }
            set { ViewState["IsSticky"] = value; }
        }
    }
}
