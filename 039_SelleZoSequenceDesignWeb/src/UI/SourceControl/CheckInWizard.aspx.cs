/*
 * Shows a dialog page that collects a label, a description and two options for a check-in, then
 * hands them back to the opening window as a JavaScript array. OnPreRender sets the title and
 * hides options from the query string and app settings. The OK and Cancel handlers replace the
 * whole response with a small script that sets returnValue and closes the dialog. The jQuery
 * includes can be redirected to other URLs through app settings.
 */
using System;
using System.Web;
using System.Web.Configuration; 
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Configuration;
using SelleZo.Sequence.CodeDom;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.SourceControl
{
    public class CheckInWizard : WorkflowPage
	{
		#region Fields (3) 

		protected WebControls.ValidationSummary PageValidationSummary;
		protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage SourceControlPage;

		#endregion Fields

        /// <summary>
        /// Opening the page requires both the View and Edit design-time actions.
        /// </summary>
        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                return new AuthorizedActionQualifiedName[]
                {
                    WorkflowDesignTimeAuthorizedActions.View,
                    WorkflowDesignTimeAuthorizedActions.Edit
                };
            }
        }

		#region Methods

		/// <summary>
		/// Only wires the wizard's OK and Cancel events; nothing else is built here.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.WizardForm.OkButtonClick += OnOkButtonClick;
			this.WizardForm.CancelButtonClick += OnCancelButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Register required JQuery Scripts
			base.OnPreRender(e);
			this.RegisterJQueryScripts();

            bool workflowChecked;
            // A TryParse failure leaves false or Guid.Empty, so a missing query value hides both
            // options.
            bool.TryParse(Request.QueryString["workflowChecked"], out workflowChecked);
            Guid workflowId;
            Guid.TryParse(Request.QueryString[WorkflowIdKey], out workflowId);
            Guid workflowElementId;
            Guid.TryParse(Request.QueryString["workflowElementId"], out workflowElementId);

            // Equal ids mean the workflow itself is being checked in. If both ids are missing,
            // both are Guid.Empty, and the title still reads "Check In Workflow".
            SourceControlPage.Title = workflowId == workflowElementId ? "Check In Workflow" : "Check In Object";

            // We want acts checkbox to be displayed only if we check in WF (not when we check in forms or activities).
            HtmlTableCell ActsCheckBoxTd = SourceControlPage.ContentTemplateContainer.FindControl<HtmlTableCell>("ActsCheckBoxTd");
            ActsCheckBoxTd.Visible = workflowChecked;

            HtmlTableCell FutureInstancesOnlyCheckBoxTd = SourceControlPage.ContentTemplateContainer.FindControl<HtmlTableCell>("FutureInstancesOnlyCheckBoxTd");
            // The future-instances option needs the workflow case and AllowVersioning set to
            // "yes", compared without regard to case. "YES" counts; a missing setting does not.
            FutureInstancesOnlyCheckBoxTd.Visible = workflowChecked && string.Equals(WebConfigurationManager.AppSettings["AllowVersioning"], "yes", StringComparison.OrdinalIgnoreCase);
		}

        /// <summary>
        /// Writes a script in place of the page, and the opening window reads it through
        /// returnValue. args[0] true marks OK, [1] is the label, [2] the description, [3] the
        /// activities checkbox, and [4] the future-instances checkbox.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            HtmlInputText LabelTextBox = SourceControlPage.ContentTemplateContainer.FindControl<HtmlInputText>("LabelTextBox");
            HtmlTextArea ADescriptionTextBox = SourceControlPage.ContentTemplateContainer.FindControl<HtmlTextArea>("ADescriptionTextBox");
            HtmlInputCheckBox ActsCheckBox = SourceControlPage.ContentTemplateContainer.FindControl<HtmlInputCheckBox>("ActsCheckBox");
            HtmlInputCheckBox FutureInstancesOnlyCheckBox = SourceControlPage.ContentTemplateContainer.FindControl<HtmlInputCheckBox>("FutureInstancesOnlyCheckBox");

            Response.Write("<html><head><script type=\"text/javascript\">\n<!--//\n");
            Response.Write("var args = new Array();\n");
            Response.Write("args[0] = true;\n");
            // The label is JavaScript-encoded so that quotes or line breaks typed by the user
            // cannot end the single-quoted literal.
            Response.Write("args[1] = '" + HttpUtility.JavaScriptStringEncode(LabelTextBox.Value, false) + "';\n");
            Response.Write("args[2] = '" + JsUtil.StringToJsValueString(HttpUtility.JavaScriptStringEncode(ADescriptionTextBox.Value, false), true) + "';\n");
            // bool.ToString yields "True" or "False", so the receiver gets these flags as strings,
            // not as booleans.
            Response.Write("args[3] = '" + ActsCheckBox.Checked.ToString() + "';\n");
            Response.Write("args[4] = '" + FutureInstancesOnlyCheckBox.Checked.ToString() + "';\n");
            // The array is set on both the opener and this window, so whichever one the caller
            // reads holds the result.
            Response.Write("if (window.opener != null)\n\twindow.opener.returnValue = args;\n");
            Response.Write("window.returnValue = args;\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Response.End stops the request here, so the normal page markup never follows the
            // script.
            Response.End();
        }

		/// <summary>
		/// Sends back a one-element array with args[0] false, which tells the caller the dialog was
		/// cancelled.
		/// </summary>
		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\">\n<!--//\n");
			Response.Write("var args = new Array();\n");
			Response.Write("args[0] = false;\n");
			Response.Write("if (window.opener != null)\n\twindow.opener.returnValue = args;\n");
			Response.Write("window.returnValue = args;\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		protected virtual void RegisterJQueryScripts()
		{
			this.RegisterJavaScriptInclude("sequence.jquery", "jquery", "../../../Shared Resources/js/jQuery/jquery.min.js");
			this.RegisterJavaScriptInclude("sequence.jquery-ui", "jquery-ui", "../../../Shared Resources/js/jQuery/jquery-ui.min.js");
			this.RegisterJavaScriptInclude("sequence.jquery-ui-trans", "jquery-ui-trans", "../../../Shared Resources/js/jQuery/jquery-ui-trans.js");
		}

		/// <summary>
		/// A non-empty app setting under appSettingsKey replaces the default relative URL. The
		/// include is registered by key under typeof(Page), so registering the same key again adds
		/// no second script tag.
		/// </summary>
		private void RegisterJavaScriptInclude(string appSettingsKey, string key, string url)
		{
			string scriptUrl = WebConfigurationManager.AppSettings[appSettingsKey];
			if (!string.IsNullOrEmpty(scriptUrl))
			{
				url = scriptUrl;
			}
			this.Page.ClientScript.RegisterClientScriptInclude(typeof(Page), key, url);
		}

		#endregion Methods
	}
}
