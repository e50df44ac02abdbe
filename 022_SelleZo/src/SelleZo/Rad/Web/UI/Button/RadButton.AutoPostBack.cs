using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadButton
    {
        /// <summary>
        /// Whether a click posts the page back; without it the button only runs its client script
        /// (OnClientClick, OnClientClicked). True unless set otherwise.
        /// </summary>
        [DefaultValue(true)]
        public virtual bool AutoPostBack
        {
            get { return GetViewStateValue("AutoPostBack", true); }
            set { ViewState["AutoPostBack"] = value; }
        }
    }
}
