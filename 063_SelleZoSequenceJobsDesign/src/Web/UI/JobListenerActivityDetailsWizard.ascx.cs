/*
 * Shows job listener activity details in a wizard form. It exposes the form, and the placeholder
 * for the job definition editor, through the overridden members. On a non-postback request it
 * fills the first page's title with the activity type's display name.
 */
namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    using System;
    using System.Linq;
    using System.ComponentModel;

    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public class JobListenerActivityDetailsWizard : JobListenerActivityWizardBase
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage JobDefinitionEditorPage;
        protected System.Web.UI.UpdateProgress UpdateProgress;

        protected override int DetailsPageIndex
        {
            get { return -1; }
        }

        protected override System.Web.UI.WebControls.PlaceHolder JobDefinitionEditorPlaceHolder
        {
            // Looked up by ID inside the editor page's template each time the property is read.
            get { return this.JobDefinitionEditorPage.FindControl<System.Web.UI.WebControls.PlaceHolder>("JobDefinitionEditorPlaceHolder"); }
        }

        public override SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm Wizard
        {
            get { return this.WizardForm; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // The first page's title is used as a format string. With a title of "Edit {0}"
                // and a type carrying DisplayName "Send Mail", it becomes "Edit Send Mail";
                // without the attribute, the type's short name is used instead.
                var type = Host.WorkflowElementType;
                var displayName = type.GetCustomAttributes(false).OfType<DisplayNameAttribute>().FirstOrDefault();
                var type_name = displayName == null ? type.Name : displayName.DisplayName;
                var title = this.Wizard.WizardPages[0].Title;
                this.Wizard.WizardPages[0].Title = String.Format(title, type_name);
            }

            base.OnPreRender(e);
        }
    }
}
