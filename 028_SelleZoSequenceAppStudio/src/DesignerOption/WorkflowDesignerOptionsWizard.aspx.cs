/*
 * Lets the user pick the workflow designer's display mode in a wizard and edit custom settings.
 * The change handler is attached at init, and the first render seeds the drop-down from the stored
 * options. Finish saves through the settings control, then replies with a script that returns the
 * result to the opener and closes the dialog.
 */
using System;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    public partial class WorkflowDesignerOptionsWizard : SequencePage
    {
        private WorkflowDesignerSettings CustomSettings
        {
            get
            {
                return DesignerSettingsUpdatePanelWizard.ActivePage.FindControl<WorkflowDesignerSettings>("WorkflowSettings");
            }
        }

        private DropDownList SettingsDropDownList
        {
            get
            {
                return DesignerSettingsUpdatePanelWizard.ActivePage.FindControl<DropDownList>("SelectDesignerSettingsDropDownList");
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Attached in OnInit so the handler is in place before postback change events fire.
            SettingsDropDownList.SelectedIndexChanged += SettingsDropDownList_SelectedIndexChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only the first request seeds the drop-down, and the display mode's numeric value
            // serves as the list index.
            if (!Page.IsPostBack)
            {
                IDesignerOptionServiceWrapper designerOptionServiceWrapper = this.GetService<IDesignerOptionServiceWrapper>();
                WorkflowDesignerOptions workflowDesignerOptions = designerOptionServiceWrapper.GetWorkflowDesigner().DesignerOptions as WorkflowDesignerOptions;

                this.SettingsDropDownList.SelectedIndex = (int)workflowDesignerOptions.DisplayMode;

                CustomSettings.Enabled = workflowDesignerOptions.DisplayMode == DesignerDisplayMode.Custom;
            }
        }

        protected override bool IsAccessAllowed()
        {
            return base.IsLoggedIn();
        }

        private void SettingsDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Custom settings are editable only when the selected value is "2", and the control is
            // told the new mode as a byte.
            this.CustomSettings.Enabled = this.SettingsDropDownList.SelectedValue == "2";

            this.CustomSettings.OnDisplayModeChanged(byte.Parse(this.SettingsDropDownList.SelectedValue));
        }

        protected void FinishButton_Click(object sender, EventArgs e)
        {
            var result = CustomSettings.SaveSettings((byte)this.SettingsDropDownList.SelectedIndex);
            WriteResponse(result);
        }

        private void WriteResponse(string result)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");

            // The result is written unquoted, so it must already be a valid JavaScript expression.
            Response.Write(string.Format("window.returnValue = {0};", result));

            Response.Write("\n");
            Response.Write("top.closeDialog(window)\n");

            Response.Write("\n//-->\n</script></head><body></body></html>");

            // Ends the response so nothing of the normal page is rendered after the script.
            Response.End();
        }
    }
}
