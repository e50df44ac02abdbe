/*
 * Master page for wizard dialogs. On the first request only, it adds a startup script that
 * enlarges the dialog in Internet Explorer versions below 7, so the frame, title bar and status
 * bar do not take space from the content.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Masters
{
    public class Wizard : MasterPage
    {
        protected ContentPlaceHolder wh;

        protected HtmlForm WizardForm;

        protected ContentPlaceHolder sm;

        protected ScriptManager PageScriptManager;

		protected ContentPlaceHolder wc;

        protected override void OnPreRender(System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                const string startupScript = @"
<script type=""text/javascript"">
    BrowserDetect.init();    
    
    if (BrowserDetect.browser == ""Explorer"")
	{
        if (BrowserDetect.version < 7)
        {
            if (window.dialogWidth)
            {
                var estimatedTotalChromeElementsWidth = 4; // left and right frame edge
                var estimatedTotalChromeElementsHeight = 29 + 25 + 4; // title + status bar

                window.dialogWidth = (parseInt(window.dialogWidth) + estimatedTotalChromeElementsWidth) + ""px"";
                window.dialogHeight = (parseInt(window.dialogHeight) + estimatedTotalChromeElementsHeight) + ""px"";
            }
        }
    }
</script>
";
                // The script is registered through the page's ScriptManager when one exists and
                // through ClientScript otherwise. Tracing it, a 650 px wide dialog becomes 654 px
                // wide, and 58 px are added to its height.
                if (ScriptManager.GetCurrent(Page) == null)
                {
                    Page.ClientScript.RegisterStartupScript(typeof(Page), "IE6SizeFix", startupScript, false);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(Page, typeof(Page), "IE6SizeFix", startupScript, false);
                }
            }
            base.OnPreRender(e);
        }
    }
}
