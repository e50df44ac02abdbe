/*
 * Details view for an email activity. After the base view saves its fields, the embedded
 * EmailEditor writes into the activity's Message, but only when the element is an EmailActivity.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Net.Email.Activities;
using SelleZo.Sequence.Net.Email;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI.Activities
{
    public class EmailActivityDetails : ActivityDesignerView
    {
        protected EmailEditor EmailEditor;

        public override void SaveTo(SelleZo.Sequence.Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            if (workflowElement is EmailActivity)
            {
                EmailEditor.SaveTo(((EmailActivity)workflowElement).Message);
            }
        }
    }
}
