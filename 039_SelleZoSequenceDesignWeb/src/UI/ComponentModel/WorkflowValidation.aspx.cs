/*
 * Drives a wizard page that validates the component currently open in the designer. When the user
 * starts validation, the button handler pauses briefly and then titles the second wizard page
 * after the component, using its workflow name if it has one and its type name otherwise. Before
 * each render, activities get a fixed "Activity Validation" title on both the browser page and the
 * active wizard page.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.ComponentModel
{
    public class WorkflowValidation : ComponentPage<object>
    {
        #region User Controls
        protected global::System.Web.UI.UpdatePanel GridPanel;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ValidationProgressPage;
        protected WizardTemplatedPage WorkflowValidationPage;
        #endregion User Controls

        protected void StartValidationButton_OnClick(object sender, EventArgs e)
        {
            // Simulates a delay so that the user can see the feedback was registered.
            System.Threading.Thread.Sleep(750);

            var component = Host.Designer.Component;
            if (component != null)
            {
                string objectName;
                // A named workflow element supplies its own name; any other component falls back
                // to its runtime type name.
                var namedObject = Host.Designer.Component as INamedWorkflowElement;
                if (namedObject != null)
                {
                    objectName = namedObject.Name;
                }
                else
                {
                    objectName = component.GetType().Name;
                }
                // Index 1 is the second wizard page; for a component named "Order" the title
                // becomes "Order Validation Results".
                WizardForm.WizardPages[1].Title = objectName + " Validation Results";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            var component = Host.Designer.Component;
            if (component != null)
            {
                if (component is Sequence.Activity)
                {
                    // One chained assignment sets both titles. Only activities are retitled here;
                    // other components keep their existing titles.
                    Page.Title = WizardForm.ActivePage.Title = "Activity Validation";
                }
            }
            base.OnPreRender(e);
        }
    }
}
