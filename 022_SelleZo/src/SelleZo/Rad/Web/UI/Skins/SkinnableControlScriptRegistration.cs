using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The skinned controls' switches for registering with the script manager and for sending the
    /// skin with partial updates (ISkinnableControl; set by the studio's stylesheet manager adapters, 077).
    /// </summary>
    public abstract partial class RadWebControl
    {
        [DefaultValue(true)]
        public virtual bool RegisterWithScriptManager
        {
            get { return ViewState["RegisterWithScriptManager"] == null || (bool)ViewState["RegisterWithScriptManager"]; }
            set { ViewState["RegisterWithScriptManager"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool EnableAjaxSkinRendering
        {
            get { return ViewState["EnableAjaxSkinRendering"] != null && (bool)ViewState["EnableAjaxSkinRendering"]; }
            set { ViewState["EnableAjaxSkinRendering"] = value; }
        }
    }

    public abstract partial class RadDataBoundControl
    {
        [DefaultValue(true)]
        public virtual bool RegisterWithScriptManager
        {
            get { return ViewState["RegisterWithScriptManager"] == null || (bool)ViewState["RegisterWithScriptManager"]; }
            set { ViewState["RegisterWithScriptManager"] = value; }
        }
    }
}
