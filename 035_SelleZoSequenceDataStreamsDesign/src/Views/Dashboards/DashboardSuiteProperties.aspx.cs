/*
 * Runs the data stream properties dialog. On OK, once validation passes, it records name, alias,
 * description, container and authorization policy name, then has the editor save into the
 * component. It compares the saved values with the recorded ones and writes a small HTML page.
 * That page sets a JSON return value describing the result and closes the dialog. Cancel writes a
 * page that only closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using System.Web.Script.Serialization;
using SelleZo.Sequence.DataStreams.Design.Views.Dashboards;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.DataStreams.Design.Utils;
using SelleZo.Sequence.DataStreams.Runtime;
using System.Threading;
using WizardTemplatedPage = SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteProperties : ComponentWizard<DataStream>
    {
        private void WizardFormCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ending the response stops normal page rendering, so only the closing script page
            // reaches the browser.
            Response.End();
        }

        private WizardTemplatedPage GetCurrentTemplatePage(Control control)
        {
            if (control is WizardTemplatedPage)
            {
                return control as WizardTemplatedPage;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return GetCurrentTemplatePage(control.Parent);
        }

        private void WizardFormOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Values are recorded before SaveTo so that hasChanged can compare them with the
                // component afterwards.
                string name = Component.Name;
                string alias = Component.Alias;
                string description = Component.Description;
                string container = Component.Container;
                string policyName = DataStreamDesignUtil.GetAuthorizationPolicyItemName(Component.AuthorizationPolicies);

                DashboardSuitePropertiesEditor editor = WizardForm.ActivePage.FindControl<DashboardSuitePropertiesEditor>("DashboardSuitePropertiesEditor");
                editor.SaveTo(editor.Component);

                Engine.GetService<IDataStreamDefinitionService>().GetDataStream(editor.Component.Id);

                string newPolicyName = DataStreamDesignUtil.GetAuthorizationPolicyItemName(Component.AuthorizationPolicies);
                // True if any of the five recorded values differs after saving.
                bool hasChanged = name != Component.Name || alias != Component.Alias || description != Component.Description || container != Component.Container || policyName != newPolicyName;

                var returnValue = new Dictionary<string, object>()
                    {
                        { "HasChanged",  hasChanged },
                        { "Name",  editor.Component.Name },
                        { "Container", editor.Component.Container },
                        { "PolicyName", newPolicyName },
                        { "IsHotOperationsInstalled", DataStreamDesignUtil.IsHotOperationsInstalled() }
                    };

                JavaScriptSerializer serializer = new JavaScriptSerializer();

                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                // The dictionary serializes to a JSON object, which becomes the dialog's return
                // value for the opener.
                Response.Write(serializer.Serialize(returnValue));
                Response.Write(";\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");
                Response.End();
            }
            catch (ThreadAbortException)
            {

            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            WizardForm.OkButtonClick += WizardFormOkButtonClick;
            WizardForm.CancelButtonClick += WizardFormCancelButtonClick;
        }

        public override SelleZo.Sequence.ComponentModel.WebDesignerWindowType WindowType
        {
            get { return SelleZo.Sequence.ComponentModel.WebDesignerWindowType.WizardWindow; }
        }
    }
}
