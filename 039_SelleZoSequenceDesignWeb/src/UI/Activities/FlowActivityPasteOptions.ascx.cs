/*
 * Paste-options user control with two radio buttons, copy links and do not copy links. Both are
 * registered on the client before the base pre-render runs.
 */
using System;
namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    public partial class FlowActivityPasteOptions : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.RadioButton rdoCopyLinks;
        protected System.Web.UI.WebControls.RadioButton rdoDoNotCopyLinks;

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(this.rdoCopyLinks);
            this.RegisterControlOnClient(this.rdoDoNotCopyLinks);
            base.OnPreRender(e);
        }
    }
}
