/*
 * Wizard control for the message activity, whose details page sits at index 1. Before rendering,
 * it adds a tab style to the header on any page after the first and turns off the page validation
 * summary while page 1 is active.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Message
{
    public partial class MessageActivityWizard : ActivityWizardView
    {
        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (WizardForm.ActivePageIndex > 0)
            {
                WizardForm.HeaderStyle.CssClass += " withTabs";
            }

            
            ValidationSummary vs = Page.FindControlRecursive<ValidationSummary>("PageValidationSummary");
            // A page without a control named PageValidationSummary yields null, and the summary
            // step is then skipped.
            if(vs != null)
                vs.Enabled = WizardForm.ActivePageIndex != 1;
        }


        protected override int DefaultDetailsPageIndex
        {
            get { return 1; }
        }
    }
}
