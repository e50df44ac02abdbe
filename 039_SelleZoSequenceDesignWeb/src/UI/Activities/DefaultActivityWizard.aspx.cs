/*
 * Default wizard view for an activity. It exposes its WizardForm as the wizard. Before rendering,
 * it titles the active page with the element type's DisplayName attribute, or the plain type name
 * if there is none, followed by Properties. For example, a type displayed as Approval gets the
 * title Approval Properties.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    public partial class DefaultActivityWizard : ActivityWizardView
    {
        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage ActivityDetailsPage;

        #region Base Override

        public override WebControls.WizardForm Wizard
        {
            get { return this.WizardForm; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var type = Host.WorkflowElementType;
            var attribute = type.GetCustomAttributes(false).OfType<DisplayNameAttribute>().FirstOrDefault();
            var displayName = attribute == null ? type.Name : attribute.DisplayName;
            this.Wizard.ActivePage.Title = displayName + " Properties";
        }
        #endregion
    }
}
