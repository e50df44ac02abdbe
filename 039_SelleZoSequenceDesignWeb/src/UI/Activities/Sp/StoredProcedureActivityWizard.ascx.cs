/*
 * Hosts the stored procedure activity wizard: it exposes its WizardForm as Wizard, makes page 1
 * the default details page, and on load selects the first page when none is active.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Sp
{
    public class StoredProcedureActivityWizard : ActivityWizardView
    {
        protected WizardForm WizardForm;

        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage StoredProcedureDefinition;
        protected WizardTemplatedPage StoredProcedureActivityOptions;

        // +-----------------------------------------------------------------------------------------------------
        public override WizardForm Wizard
        {
            get
            {
                return WizardForm;
            }
        }

        // +-----------------------------------------------------------------------------------------------------
        protected override int DefaultDetailsPageIndex
        {
            get { return 1; }
        }

        // +-----------------------------------------------------------------------------------------------------
        // +-----------------------------------------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs after base.OnLoad, so the fallback applies only when no page has been chosen by
            // then; an index of -1 means no active page and is replaced with 0, the first page.
            if (Wizard.ActivePageIndex == -1)
            {
                Wizard.ActivePageIndex = 0;
            }
        }

    } // StoredProcedureActivityWizard
} // SelleZo.Sequence.Design.Web.UI.Activities.Sp
