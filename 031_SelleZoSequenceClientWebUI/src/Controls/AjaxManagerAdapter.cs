/*
 * Just before rendering, decides which of two Rad AJAX manager controls is visible and therefore
 * rendered.
 */
namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    using System;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Client.Web.Utils;

    public sealed partial class AjaxManagerAdapter : System.Web.UI.Control
    {
        protected override void OnPreRender(EventArgs e)
        {         
            var context = Page;
            
            // The version-8 manager is shown when the compatibility-level key is absent from
            // Page.Items or the page reports Rad controls version 8; only a page that has the key
            // and reports another version gets radAjaxManager.
            if (Page.Items.Contains("SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel"))
            {
                if (context != null && context.GetRadControlsVersion() == 8)
                {
                    radAjaxManager8.Visible = true;
                    radAjaxManager.Visible = false;
                }
                else 
                {
                    radAjaxManager.Visible = true;
                    radAjaxManager8.Visible = false;
                }
            }
            else
			{
				radAjaxManager8.Visible = true;
				radAjaxManager.Visible = false;
			}
            base.OnPreRender(e);
        }
    }
}
