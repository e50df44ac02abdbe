using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An image editor; its HTTP handler serves the images being edited.</summary>
    [EmbeddedSkin("ImageEditor")]
    public class RadImageEditor : RadWebControl
    {
        /// <summary>The URL of the HTTP handler that serves the edited images.</summary>
        [DefaultValue("")]
        public virtual string HttpHandlerUrl
        {
            get { return GetViewStateValue("HttpHandlerUrl", string.Empty); }
            set { ViewState["HttpHandlerUrl"] = value; }
        }
    }
}
