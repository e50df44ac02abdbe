/*
 * A wizard page that hosts the views editor and reports itself as a wizard window. When the host
 * is created, it registers its validation summary as a host service. Pressing OK saves and closes,
 * but only when the page is valid. Saving through the designer view interface finds the
 * "ViewsEditor" control on the active wizard page and hands the solution to its SaveTo.
 */
using System;

using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Definitions.Wizards;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public class SolutionViewsWizard: SolutionPageBase<Solution>, IComponentDesignerView
    {
        #region Fields

        protected ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;

        #endregion

        #region Public Methods

        public override void OnHostCreated()
        {
            base.OnHostCreated();

            // Registered under the ValidationSummary type, so anything that asks the host for that
            // service gets this page's summary.
            Host.AddService(typeof(ValidationSummary), PageValidationSummary);
        }

        public override WebDesignerWindowType WindowType
        {
            get
            {
                return WebDesignerWindowType.WizardWindow;
            }
        }

        #endregion

        #region Life Cycle Methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The handler is attached after the base creates the child controls, once WizardForm
            // is available.
            WizardForm.OkButtonClick += WizardFormOkButtonClick;
        }

        #endregion

        #region Event Handlers

        void WizardFormOkButtonClick(object sender, EventArgs e)
        {
            // When validation fails the wizard stays open and nothing is saved.
            if (!Page.IsValid)
                return;

            SaveAndClose();
        }

        #endregion

        #region IComponentDesignerView implementation

        void IComponentDesignerView.SaveTo(object component)
        {
            // An invalid page leaves the component unchanged.
            if (!Page.IsValid)
                return;
            
            // The editor is looked up by the ID "ViewsEditor" on the currently active wizard page
            // only.
            WizardForm.ActivePage.FindControl<SolutionViewsEditor>("ViewsEditor").SaveTo((Solution)component);
        }

        #endregion
	}
}
