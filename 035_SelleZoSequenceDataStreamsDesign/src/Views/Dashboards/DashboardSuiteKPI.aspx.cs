/*
 * Runs the KPI add/edit dialog for a data stream and reads its settings (new-or-edit flag and KPI
 * id) from the request's query string through DashboardSuiteKPIWizardOptions. On the first request
 * it passes the existing KPI and the new flag to the editor on the active wizard page. OK has the
 * editor write into the component and returns the KPI's Id to the opener before closing, while
 * Cancel just closes the dialog.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.DataStreams.Design.Views.Dashboards;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteKPI : ComponentWizard<DataStream>
    {
        DashboardSuiteKPIWizardOptions options;

        DashboardSuiteKPIEditor Editor
        {
            // Looked up on the active wizard page on each access rather than cached, so it relies
            // on the editor page being active.
            get { return WizardForm.ActivePage.FindControl<DashboardSuiteKPIEditor>("DashboardSuiteKPIEditor"); }
        }

        DashboardSuiteKPIWizardOptions Options
        {
            // Built lazily from the current query string and kept for the rest of the request.
            get { return options ?? (options = new DashboardSuiteKPIWizardOptions(this, Request.Url.Query)); }
        }

        public override SelleZo.Sequence.ComponentModel.WebDesignerWindowType WindowType
        {
            get { return SelleZo.Sequence.ComponentModel.WebDesignerWindowType.WizardWindow; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Only on the first request; after that the editor keeps KPI and IsNew in its own
            // ViewState.
            if (!Page.IsPostBack)
            {
                if (!Options.IsNew)
                {
                    // FirstOrDefault leaves the editor's KPI null when no KPI in the component has
                    // the requested Id.
                    Editor.KPI = Component.Kpis.FirstOrDefault(k => k.Id == Options.KPIId);
                }

                Editor.IsNew = Options.IsNew;
            }

            base.OnLoad(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            WizardForm.OkButtonClick += WizardFormOkButtonClick;
            WizardForm.CancelButtonClick += WizardFormCancelButtonClick;
        }

        void WizardFormCancelButtonClick(object sender, EventArgs e)
        {
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "closePage", "top.closeDialog(window);", true);
        }

        void WizardFormOkButtonClick(object sender, EventArgs e)
        {
            // Stops when any validator on the page failed, leaving the dialog open with its
            // messages.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                Editor.SaveTo(Editor.Component);

                // The startup script runs once the page has loaded, setting the KPI Id, passed
                // through JsUtil.EncloseJsValueString, as the dialog's return value and then
                // closing it.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "close", string.Format("window.returnValue={0}; top.closeDialog(window);", JsUtil.EncloseJsValueString(Editor.KPI.Id.ToString())), true);
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex);
            }
        }
    }
}
