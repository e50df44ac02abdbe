using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The page's AJAX manager; partial updates go through the page's ScriptManager and update
    /// panels, so it writes nothing of its own.
    /// </summary>
    [EmbeddedSkin("Ajax")]
    public class RadAjaxManager : RadWebControl, IPostBackEventHandler
    {
        /// <summary>Raised when the page's script posts back to the manager with an argument.</summary>
        public event AjaxRequestEventHandler AjaxRequest;

        private readonly AjaxSettingsCollection ajaxSettings = new AjaxSettingsCollection();

        /// <summary>Which controls' postbacks become AJAX requests, and the controls each updates.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AjaxSettingsCollection AjaxSettings
        {
            get { return ajaxSettings; }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (AjaxRequest != null)
            {
                AjaxRequest(this, new AjaxRequestEventArgs(eventArgument));
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    /// <summary>
    /// The page's manager of the Rad skin stylesheets (each control registers its own skin's
    /// stylesheet); EnableStyleSheetCombine asks for them combined into one request.
    /// </summary>
    public class RadStyleSheetManager : Control
    {
        [DefaultValue(false)]
        public virtual bool EnableStyleSheetCombine
        {
            get { return ViewState["EnableStyleSheetCombine"] != null && (bool)ViewState["EnableStyleSheetCombine"]; }
            set { ViewState["EnableStyleSheetCombine"] = value; }
        }

        /// <summary>The address of the web resource handler that serves the combined stylesheets.</summary>
        [DefaultValue("~/SelleZo.Rad.Web.UI.WebResource.axd")]
        public virtual string HttpHandlerUrl
        {
            get { return (string)ViewState["HttpHandlerUrl"] ?? "~/SelleZo.Rad.Web.UI.WebResource.axd"; }
            set { ViewState["HttpHandlerUrl"] = value; }
        }

        /// <summary>Links the stylesheet of the control's skin in the page's header (once).</summary>
        public void RegisterSkinnableControl(ISkinnableControl control)
        {
            SkinRegistrar.RegisterSkinStyleSheet((Control)control, control.Skin);
        }
    }

    /// <summary>Shows the tooltips of the page's elements; the browser's own tooltips stand in for it.</summary>
    [EmbeddedSkin("ToolTip")]
    public partial class RadToolTipManager : RadWebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
