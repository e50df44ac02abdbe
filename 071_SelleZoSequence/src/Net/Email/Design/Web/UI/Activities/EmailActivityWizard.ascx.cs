/*
 * Wizard for an email activity, with pages for the activity details, the SMTP connection and the
 * email editor. On each load it subscribes to the editor's EmailMessageNeeded event, and the
 * handler hands the editor the activity's Message. On pre-render, while Initialized is false, it
 * selects the activity's SMTP connection name in the connections list. SaveTo writes the selected
 * name back after the base save.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Net.Email.Activities;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI.Activities
{
    public class EmailActivityWizard : ActivityWizardView
    {
        /// <summary>
        /// Cache filled on first use by the Editor property; it starts as null.
        /// </summary>
        private EmailEditor editor;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ActivityDetailsPage;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage SmtpConnectionPage;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage EmailEditorPage;

        public override SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm Wizard
        {
            get { return this.WizardForm; }
        }

        private SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardPage
        {
            get
            {
                return ((SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage)this.WizardForm.ActivePage);
            }
        }

        private EmailEditor Editor
        {
            get
            {
                if (editor == null)
                {
                    // The control is found by id inside the EmailEditorPage template and is
                    // searched only once per instance.
                    editor = WizardForm.FindControl<SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage>("EmailEditorPage").FindControl<EmailEditor>("EmailEditor");
                }

                return editor;
            }
        }

        private SmtpConnectionsList ConnectionsList
        {
            get
            {
                // Unlike Editor, this control is looked up again on every access.
                return WizardForm.FindControl<SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage>("SmtpConnectionPage").FindControl<SmtpConnectionsList>("SmtpConnectionsList");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The handler is attached on each load because ASP.NET rebuilds the control objects on
            // every request.
            Editor.EmailMessageNeeded += OnEditorEmailMessageNeeded;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Initialized == false)
            {
                var element = Host.WorkflowElement;
                var activity = element as SelleZo.Sequence.Net.Email.Activities.EmailActivity;

                // A non-email element leaves the list's selection untouched, but Initialized is
                // still set.
                if (activity != null)
                {
                    ConnectionsList.SelectedConnectionName = activity.SmtpConnectionName;
                }

                Initialized = true;
            }
        }

        public override void SaveTo(SelleZo.Sequence.Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            if (workflowElement is SelleZo.Sequence.Net.Email.Activities.EmailActivity)
            {
                ((EmailActivity)workflowElement).SmtpConnectionName = ConnectionsList.SelectedConnectionName;
            }
        }

        private void OnEditorEmailMessageNeeded(object sender, EventArgs e)
        {
            // If the element is not an EmailActivity, Editor.Email is left unchanged.
            if (Host.WorkflowElement is EmailActivity)
            {
                Editor.Email = ((EmailActivity)Host.WorkflowElement).Message;
            }
        }
    }
}
