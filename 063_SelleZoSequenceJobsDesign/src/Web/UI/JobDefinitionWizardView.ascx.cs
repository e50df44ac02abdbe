/*
 * Wraps a wizard form whose first page holds the job definition editor, and passes the designer
 * host to that editor once the child controls exist. It also opts into automatic attachment of
 * save and cancel events.
 */
namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    using System;

    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public class JobDefinitionWizardView : ComponentDesignerWizardView<JobDefinition>
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage JobDefinitionEditorPage;

        public override WizardForm Wizard
        {
            get { return this.WizardForm; }
        }

        public override bool AutoAttachSaveEvents
        {
            get { return true; }
        }

        public override bool AutoAttachCancelEvents
        {
            get { return true; }
        }

        public IJobDefinitionEditor JobDefinitionEditor
        {
            get
            {
                // Child controls are built first so that the lookup on page 0 can find the editor.
                // The cast throws if the control found isn't an IJobDefinitionEditor.
                EnsureChildControls();
                return (IJobDefinitionEditor)this.WizardForm.WizardPages[0].FindControl<System.Web.UI.Control>("JobDefinitionEditor");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.JobDefinitionEditor.Host = this.Host;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Building the children before the base load gives the editor its Host before
            // load-time code runs.
            EnsureChildControls();
            base.OnLoad(e);
        }
    }
}
