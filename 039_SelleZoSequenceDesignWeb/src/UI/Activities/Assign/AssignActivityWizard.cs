/*
 * Wizard view for editing an assign activity. It hands its WizardForm to the base class and names
 * the assignments page as the details page. Its Activity, Assignments and SavedHeaderText
 * accessors read the host's workflow element, the AssignmentsList control on that page, and a
 * string kept in view state. Before each render it switches off the summary, message box and error
 * list of the host's ValidationSummary service, so failed validators are not reported through that
 * summary.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Messages;
using System;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Assign
{
    public class AssignActivityWizard : ActivityWizardView
    {
        #region Constants

        /// <summary>
        /// Index of the wizard page that contains the control named AssignmentsList.
        /// DetailsPageIndex and the Assignments lookup both use it, so it must match that page's
        /// position in WizardPages.
        /// </summary>
        private const int AssignmentsListPageIndex = 1;

        #endregion

        #region Protected fields
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage GridSettingsPage;
        #endregion


        public override WizardForm Wizard
        {
            get
            {
                return WizardForm;
            }
        }

        protected override int DetailsPageIndex
        {
            get
            {
                return AssignmentsListPageIndex;
            }
        }
        private AssignActivity Activity
        {
            get { return (AssignActivity)Host.WorkflowElement; }
        }
        private AssignmentsList Assignments
        {
            get { return WizardForm.WizardPages[AssignmentsListPageIndex].FindControl<AssignmentsList>("AssignmentsList"); }
        }

        private string SavedHeaderText
        {
            get { return this.ViewState.Get<string>("SavedHeaderText"); }
            set { this.ViewState.Set<string>("SavedHeaderText", value); }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ValidationSummary validationSummary = Host.GetService<ValidationSummary>();
            validationSummary.ShowMessageBox = false;
            validationSummary.ShowSummary = false;
            validationSummary.ShowValidationErrors = false;

        }
    }
}
