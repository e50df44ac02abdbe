/*
 * Editor view for a dashboard's filters-visibility setting, shown through one drop-down. Each
 * render selects the component's stored value. SaveTo writes the selected value back, and
 * DashboardOptions calls it when OK is clicked.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System;
    using System.Web.UI;

    public partial class DashboardOptionsEditor : ComponentDesignerWizardView<Dashboard>
    {
        private WizardForm wizardForm;

        /// <summary>
        /// Gets the Wizard.
        /// </summary>
        /// <value>
        /// Calls the WizardForm property.
        /// </value>
        public override WizardForm Wizard
        {
            get
            {
                return this.WizardForm;
            }
        }

        /// <summary>
        /// Gets the Visual Studio 2008 generated or custom wizard.
        /// </summary>
        /// <value>
        /// The wizard form.
        /// </value>
        protected WizardForm WizardForm
        {
            get
            {
                if (this.wizardForm == null)
                {
                    // The WizardForm is found by walking up the control tree and cached; it stays
                    // null if no ancestor is a WizardForm.
                    this.wizardForm = this.GetWizardForm(this);
                }

                return this.wizardForm;
            }
        }

        /// <summary>
        /// Gets the Visual Studio 2008 generated or custom wizard.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>Returns the Wizard form.</returns>
        private WizardForm GetWizardForm(Control control)
        {
            // Recurses through Parent until a WizardForm is met; reaching the root returns null.
            if (control is WizardForm)
            {
                return control as WizardForm;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return this.GetWizardForm(control.Parent);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // This runs on every render, so the drop-down shows the component's stored value
            // whenever that value is in the list.
            this.FilterAppearanceDropDownList.TrySetSelectedValue(this.Component.DashboardFiltersVisibility);
        }

        /// <summary>
        /// Saves to.
        /// </summary>
        /// <param name="workflowElement">The workflow element.</param>
        public override void SaveTo(Dashboard workflowElement)
        {
            // The value is written to the dashboard passed in, not necessarily to this view's
            // Component.
            workflowElement.DashboardFiltersVisibility = this.FilterAppearanceDropDownList.SelectedValue;
        }
    }
}
