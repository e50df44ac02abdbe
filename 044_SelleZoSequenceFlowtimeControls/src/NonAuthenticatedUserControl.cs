/*
 * Web control that shows one resource message, ErrorNotValidUserName, as a label inside a plain
 * div; if the resource lacks that key, RsManager returns the key text itself.
 */
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Runtime;


namespace SelleZo.Sequence.Flowtime.Controls
{
    public class NonAuthenticatedUserControl : WebControl
    {   
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Label lblText = new Label();
            lblText.Text = RsManager.GetString("ErrorNotValidUserName");
            HtmlGenericControl divFloatRight = new HtmlGenericControl("div");
            divFloatRight.Controls.Add(lblText);

            this.Controls.Add(divFloatRight);
        }
    }
}
