/*
 * User control holding a tree view of advanced publish options. It does nothing on load, and at
 * pre-render it registers its client script under a fixed key from an absolute path resolved from
 * the app-relative one.
 */
namespace SelleZo.Sequence.Analytics.Design.Publishing
{
    using System;
    using System.Web;
    using Rad.Web.UI;

    public class AdvancedPublishOptions : System.Web.UI.UserControl
    {
        protected RadTreeView rtvAdvancedPublishOptions;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            System.Web.UI.ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "AdvancedPublishOptions", VirtualPathUtility.ToAbsolute("~/Web/UI/Analytics/Resources/Js/AdvancedPublishOptions.js"));
        }
    }
}
