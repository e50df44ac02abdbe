/*
 * Hosts an activity's wizard view in a popup and closes the popup through client script when the
 * user finishes, confirms or cancels. CreateChildControls gets the view from the host's designer,
 * mounts it in the content placeholder unless the view is itself a page, and jumps to the
 * requested step on first load. It then wires the three button events. Save writes the view into
 * an edit context, submits it, and passes the new name, alias and description to the top window.
 * Cancelling a newly created activity first removes it from the workflow. The page's validation
 * summary is also offered to the host as a service.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    public partial class ActivityWizard : ActivityPage
    {
        private WorkflowElementDesigner<Activity> designer;
        private IWorkflowElementWizardView<Activity> view;
        private Control viewControl;
        protected WebControls.ValidationSummary PageValidationSummary;
        protected PlaceHolder WizardContent;

        #region Properties

        /// <summary>
        /// True only when the isNew query value is exactly 1. Cancel uses this to delete the
        /// activity again.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return Request.QueryString["isNew"] == "1";
            }
        }

        /// <summary>
        /// A missing or non-numeric step yields 0 through TryParse, and 0 causes no navigation.
        /// </summary>
        protected int InitialStepIndex {
            get
            {
                int index;
                int.TryParse(Request.QueryString["step"], out index);
                return index;
            }
        }

        #endregion

        #region Base Override

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            designer = this.Host.GetDesigner();
            view = GetWizardView(designer);
            viewControl = view as Control;
            if (viewControl != null)
            {
                // A view that is itself a Page cannot be nested in the control tree, so only
                // non-page views go into WizardContent. The button handlers are wired either way.
                if (!(viewControl is Page))
                {
                    WizardContent.Controls.Add(viewControl);
                    // Marks the child controls as created, so the framework does not run this
                    // method again and mount the view a second time.
                    this.ChildControlsCreated = true;
                }
                int index = InitialStepIndex;
                // Navigates only on the first request. On postback the wizard keeps its own
                // current step, and navigating again would reset it.
                if (!this.Page.IsPostBack && index > 0)
                {
                    view.Wizard.Navigate(index);
                }
                view.Wizard.FinishButtonClick += OnFinishButtonClick;
                view.Wizard.OkButtonClick += OnOkButtonClick;
                view.Wizard.CancelButtonClick += OnCancelButtonClick;
            }
        }

        internal override void OnHostCreated()
        {
            base.OnHostCreated();
            // Makes the page's validation summary retrievable from the host by its type.
            Host.AddService(typeof(WebControls.ValidationSummary), PageValidationSummary);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Virtual so a derived page can supply another wizard view. By default the view comes from
        /// the designer.
        /// </summary>
        protected virtual IWorkflowElementWizardView<Activity> GetWizardView(WorkflowElementDesigner<Activity> designer)
        {
            return designer.GetWizardView();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // For a new activity, cancelling removes it by id from the edit context's workflow and
            // submits. If that fails, the error is shown and the method returns before the close
            // script, so the dialog stays open.
            if (IsNew)
            {
                using (var editContext = Host.RequestEditContext(Workflow))
                {
                    try
                    {
                        var workflow = (Workflow)editContext.RootWorkflowElement;
                        workflow.Activities.Remove(workflow.GetActivity(Host.WorkflowElement.Id));
                        editContext.SubmitChanges();
                    }
                    catch (Exception exception)
                    {
                        GetService<IUIService>().ShowError(exception.Message);
                        return;
                    }
                }
            }
            string script = "top.closeDialog(window);";
            // Uses the ScriptManager when the page has one, so the script also runs after a
            // partial postback. Otherwise it uses the plain client-script manager.
            if (ScriptManager.GetCurrent(this) != null)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "Cancel", script, true);
            }
            else
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "Cancel", script, true);
            }
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            Save();
        }

        private void OnFinishButtonClick(object sender, EventArgs e)
        {
            Save();
        }

        private void Save()
        {
            // An invalid page returns before any edit context is opened, so nothing is saved and
            // the dialog stays open.
            if (!Page.IsValid)
                return;

            Activity activity;

            try
            {
                // The designer supplies the editable activity, and the view writes its inputs into
                // it. The changes are then submitted with the designer's own options and timeout
                // before the context is disposed.
                using (var editContext = designer.RequestEditContext(out activity))
                {
                    view.SaveTo(activity);
                    WorkflowEditContextSubmitOptions submitChangesOptions;
                    int submitChangesTimeout;
                    designer.GetSubmitChangesArguments(out submitChangesOptions, out submitChangesTimeout);
                    editContext.SubmitChanges(submitChangesOptions, submitChangesTimeout);
                }
            }
            catch (Exception exception)
            {
                // On failure the message is shown and no refresh or close script is emitted, so
                // the user can correct the input and retry.
                GetService<IUIService>().ShowError(exception.Message);
                return;
            }

            var scriptBuilder = new StringBuilder();
            if (activity is SplitActivity)
            {
                // Only on split activity we need to refresh after the basic details update, because
                // the source and destination activities might have changed.
                scriptBuilder.Append("if (top.RefreshEditor) top.RefreshEditor(); else window.opener.top.RefreshEditor();\n");
            }
            else
            {
                // Each value is JavaScript-encoded before it is placed inside a single-quoted
                // script argument. The description is passed as empty when the activity's diagram
                // attribute says not to display it.
                var attr = WfUtil.GetWorkflowDiagramElementAttribute(activity);
                scriptBuilder.AppendFormat(@"try
{{
    if (top.OnActivityBasicDetailsUpdated) top.OnActivityBasicDetailsUpdated('{0}', '{1}', '{2}', '{3}');
}} catch(e)
{{ 
    alert(e.message);
}}
",
                        activity.Id,
                        AntiXss.JavaScriptEncode(activity.Name, false),
                        AntiXss.JavaScriptEncode(activity.Alias,false),
                        attr.DisplayDescription ? AntiXss.JavaScriptEncode(activity.Description, false) : string.Empty);
            }

            // Closes through the top window's dialog helper when it exists, otherwise closes the
            // window directly.
            scriptBuilder.Append("if (top.closeDialog) top.closeDialog(window); else window.close();");

            // Same choice between ScriptManager and plain client script as in cancel, under the
            // key Finish.
            if (ScriptManager.GetCurrent(this) != null)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "Finish", scriptBuilder.ToString(), true);
            }
            else
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "Finish", scriptBuilder.ToString(), true);
            }
        }
        #endregion
    }
}
