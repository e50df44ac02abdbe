using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The script manager the web controls' pages declare: ASP.NET's own script manager, which
    /// registers and serves the pages' scripts. EnableScriptCombine asks for the scripts combined
    /// into requests of the web resource handler at HttpHandlerUrl.
    /// </summary>
    public class RadScriptManager : ScriptManager
    {
        [DefaultValue(true)]
        public virtual bool EnableScriptCombine
        {
            get { return ViewState["EnableScriptCombine"] == null || (bool)ViewState["EnableScriptCombine"]; }
            set { ViewState["EnableScriptCombine"] = value; }
        }

        /// <summary>The address of the web resource handler (<see cref="WebResource"/>) that serves the combined scripts.</summary>
        [DefaultValue("~/SelleZo.Rad.Web.UI.WebResource.axd")]
        public virtual string HttpHandlerUrl
        {
            get { return (string)ViewState["HttpHandlerUrl"] ?? "~/SelleZo.Rad.Web.UI.WebResource.axd"; }
            set { ViewState["HttpHandlerUrl"] = value; }
        }
    }
}
