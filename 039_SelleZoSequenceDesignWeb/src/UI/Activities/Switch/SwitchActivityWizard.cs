/*
 * Exposes the switch activity's wizard form and points its details step at page index 1, where the
 * conditions list lives. The helpers cast the host's element to SwitchActivity and find the
 * ConditionsList control on that page by its id.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.Switch
{
    using System.Web.UI;

    using SelleZo.Rad.Web.UI;

    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Linq;
    using SelleZo.Sequence.Design.Web.UI.Activities.SplitConditions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Linq;

    using WorkflowExpressionWizardOptions = SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizardOptions;

    public class SwitchActivityWizard : ActivityWizardView
    {
        /// <summary>
        /// Index of the wizard page holding the conditions list; used both as the details page and
        /// to find that control.
        /// </summary>
        private const int ConditionsListPageIndex = 1;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage GridSettingsPage;

        public override WizardForm Wizard
        {
            get { return this.WizardForm; }
        }

        protected override int DetailsPageIndex
        {
            get { return SwitchActivityWizard.ConditionsListPageIndex; }
        }

        private SwitchActivity Activity
        {
            get { return (SwitchActivity)Host.WorkflowElement; }
        }

        private ConditionsList ConditionsList
        {
            get { return this.WizardForm.WizardPages[SwitchActivityWizard.ConditionsListPageIndex].FindControl<ConditionsList>("ConditionsList"); }
        }
    }
}
