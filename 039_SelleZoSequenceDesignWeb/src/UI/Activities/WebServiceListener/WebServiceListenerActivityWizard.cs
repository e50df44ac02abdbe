/*
 * Concrete web service listener wizard: it maps the abstract page positions and controls of
 * WebServiceListenerActivityWizardBase onto the pages of its user control, and titles the binding
 * page after the selected listener definition. Loading, saving and event wiring all happen in the
 * base class.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Web.Services;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Meta.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public class WebServiceListenerActivityWizard : WebServiceListenerActivityWizardBase
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage UseExistingWebServicePage;
        protected WizardTemplatedPage MethodBindingPage;
        protected UpdateProgress UpdateProgress1;

        public override WizardForm Wizard
        {
            get
            {
                // Unlike the other wizards, this getter attaches no handlers, because the base
                // class wires them in CreateChildControls.
                return this.WizardForm;
            }
        }

        protected override int UseExistingWebServicePageIndex
        {
            get
            {
                // Positions must match the order of pages in the user control: the existing
                // listener list at 1 and method binding at 2.
                return 1;
            }
        }

        protected override int MethodBindingPageIndex
        {
            get
            {
                return 2;
            }
        }

        protected override WsListenersList WsListenersList
        {
            get
            {
                // The list is found by control ID inside the page at that position, and the base
                // class reads SelectedDefinition through it.
                return this.WizardForm.WizardPages[this.UseExistingWebServicePageIndex].FindControl<WsListenersList>("WsListenersList");
            }
        }

        protected override MethodBindingEditor MethodBinding
        {
            get
            {
                return this.WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The title is set just before rendering, so it names the definition selected during
            // this request.
            if (this.Wizard.ActivePageIndex == this.MethodBindingPageIndex)
            {
                WebServiceListenerDefinition definition = this.SelectedDefinition;
                if (null != definition)
                {
                    this.Wizard.ActivePage.Title = string.Format("Web Service Listener \"{0}\" Response Bindings", definition.Name);
                }
            }
            base.Render(writer);
        }
    }
}
