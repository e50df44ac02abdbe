/*
 * Secured administration page whose only logic replaces the page title with the Title query
 * parameter when it is present and non-empty; otherwise the markup's title stays.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class ExpressionMessageWiz : SelleZo.Sequence.Design.Web.UI.Administration.AdministrationSecuredPage
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["Title"]))
            {
                this.Title = Request.QueryString["Title"];
            }
        }
    }
}
