/*
 * Base view for designer screens laid out as a WizardForm. When the query string has a "details"
 * key, the first load jumps to the page that key gives, falling back to DefaultDetailsPageIndex
 * when the value is not a number. That page's footer is then replaced by OK and Cancel buttons
 * alone. SaveTo walks the controls of every wizard page and hands the element to each nested
 * designer view it finds.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI
{
    public abstract class WorkflowElementWizardView<T> : WorkflowElementDesignerView<T>, IWorkflowElementWizardView<T>
        where T : WorkflowElement
    {
        public abstract WizardForm Wizard { get; }

        protected virtual int DetailsPageIndex
        {
            get
            {
                int index;
                // Example: details=2 gives 2, while details=abc or no key gives -1, which
                // CreateChildControls maps to DefaultDetailsPageIndex.
                if (int.TryParse(Request.QueryString["details"], out index))
                    return index;
                return -1;
            }
        }

        protected virtual int DefaultDetailsPageIndex
        {
            get { return 0; }
        }

        protected bool ShowDetails
        {
            // Checks only whether the key exists, so ?details= with no value still counts.
            get { return Request.QueryString.AllKeys.Contains("details"); }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (ShowDetails)
            {
                // Only on the first load; on postbacks the active page is left as it is.
                if (!Page.IsPostBack)
                {
                    int index = DetailsPageIndex;
                    if (index == -1)
                        index = DefaultDetailsPageIndex;
                    Wizard.ActivePageIndex = index;
                }

                WizardTemplatedPage activePage = Wizard.ActivePage as WizardTemplatedPage;
                if (activePage != null)
                {
                    // Dynamically added controls are not kept between requests, so the footer is
                    // rebuilt each time CreateChildControls runs.
                    activePage.FooterTemplateContainer.Controls.Clear();

                    WizardButtonGroup group = new WizardButtonGroup();
                    group.Controls.Add(new WizardButton() { ButtonType = WizardButtonType.Ok, CommandName = "Ok" });
                    group.Controls.Add(new LiteralControl(" "));
                    group.Controls.Add(new WizardButton() { ButtonType = WizardButtonType.Cancel, CommandName = "Cancel" });

                    activePage.FooterTemplateContainer.Controls.Add(group);
                }
            }
        }

        public override void SaveTo(T workflowElement)
        {
            base.SaveTo(workflowElement);

            // Every page is walked, not only the active one, so views on pages the user never
            // opened still receive SaveTo.
            foreach (WizardPage wizardPage in Wizard.WizardPages)
            {
                if (wizardPage is WizardTemplatedPage)
                {
                    // Templated pages are walked from their content container, so footer controls
                    // are not visited.
                    SaveToRecursive(((WizardTemplatedPage)wizardPage).ContentTemplateContainer, workflowElement);
                }
                else
                {
                    SaveToRecursive(wizardPage, workflowElement);
                }
            }
        }

        /// <summary>
        /// Recursion stops at the first designer view on each branch: its children are not visited,
        /// and its own SaveTo handles anything nested inside it.
        /// </summary>
        private void SaveToRecursive(Control control, T workflowElement)
        {
            if (control is IWorkflowElementDesignerView<T>)
            {
                ((IWorkflowElementDesignerView<T>)control).SaveTo(workflowElement);
            }
            else
            {
                foreach (Control child in control.Controls)
                {
                    SaveToRecursive(child, workflowElement);
                }
            }
        }
    }
}
