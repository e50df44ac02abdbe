/*
 * Runs a two-page wizard dialog for editing a stored-procedure data source. On the first request
 * it reads options from the URL query string and deserializes the data model. It also passes the
 * query name and the new flag to the editor control on page 0. Next asks that editor to apply its
 * changes; on success the query name goes to the entity editor on page 1, and Back from page 1
 * restores the editor's state. Finish and Cancel each send a tiny script page that closes the
 * dialog; Finish first sets window.returnValue to the serialized model, paired with the query name
 * when only a new query was requested.
 */
using System;
using System.Web.UI;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public class StoredProcedureDataSourceEditorWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
	{
        protected ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;

        protected WizardTemplatedPage DataSourceTablePropertiesPage;
        protected WizardTemplatedPage DataSourceEditorPage;
        protected UpdateProgress UpdateProgress1;
        
        /// <summary>
        /// Found by control ID on the first wizard page on every access; nothing is cached.
        /// </summary>
        private StoredProcedureDataSourceEditor DataSourceEditor
        {
            get { return WizardForm.WizardPages[0].FindControl<StoredProcedureDataSourceEditor>("StoredProcedureDataSourceEditorControl"); }
        }

        private StoredProcedureDataSourceEntityEditor DataSourceProperties
        {
            get { return WizardForm.WizardPages[1].FindControl<StoredProcedureDataSourceEntityEditor>("StoredProcedureDataSourceEntityEditorControl"); }
        }

        protected override bool HostRequired
        {
            get { return true; }
        }


		/// <summary>
		/// Held in view state so it survives postbacks; it is set only after a successful Next.
		/// </summary>
		protected string QueryName
		{
			get { return ViewState.Get<string>("QueryName"); }
			set { ViewState.Set("QueryName", value); }
		}

		protected bool IsNew
		{
			get { return ViewState.Get<bool>("IsNew"); }
			set { ViewState.Set("IsNew", value); }
		}

		protected bool IsNewQueryOnly
		{
			get { return ViewState.Get<bool>("IsNewQueryOnly"); }
			set { ViewState.Set("IsNewQueryOnly", value); }
		}

        public override void OnHostCreated()
        {
            base.OnHostCreated();
            // Registers this page's validation summary with the host, so a lookup of
            // ValidationSummary through the host returns this instance.
            Host.AddService(typeof(ValidationSummary), PageValidationSummary);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Options are read only on the first request; on postbacks IsNew and IsNewQueryOnly
            // come back from view state.
            if (!IsPostBack)
            {
                var datasourceOptions = new DataSourcesOptions(this, Request.Url.Query);

                IsNew = datasourceOptions.IsNew;
                IsNewQueryOnly = datasourceOptions.IsNewQueryOnly;

                DataModel = Utils.DataModelDeserializer((string)datasourceOptions.Object);

                DataSourceEditor.QueryName = datasourceOptions.QueryName;
                DataSourceEditor.IsNew = IsNew;
            }

            // Handlers are attached on every load, postbacks included, because event wiring is not
            // kept between requests.
            WizardForm.BackButtonClick += new EventHandler<WizardFormNavigationEventArgs>(OnWizardFormBackButtonClick);
            WizardForm.NextButtonClick += new EventHandler<WizardFormNavigationEventArgs>(OnWizardFormNextButtonClick);
            WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
            WizardForm.FinishButtonClick += new EventHandler(OnFinishButtonClick);
        }

        private void OnWizardFormNextButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            // DoUpdate runs only when page validation passes; if either check fails, e.Cancel
            // keeps the wizard on the current page.
            if (Page.IsValid && DataSourceEditor.DoUpdate())
            {
                QueryName = DataSourceEditor.QueryName;
                DataSourceProperties.SetProperties(DataSourceEditor.QueryName, DataSourceEditor.IsNew);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void OnWizardFormBackButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            // Only leaving page 1 for the editor page restores the editor's state; other Back
            // moves do nothing here.
            if(WizardForm.ActivePageIndex == 1)
            {
                DataSourceEditor.RestoreState();
            }
        }

        private void OnFinishButtonClick(object sender, EventArgs e)
        {
            // On failed validation nothing is written and the page renders as usual with its
            // validation messages.
            if(!Page.IsValid || !DataSourceProperties.Page.IsValid)
            {
                return;
            }

            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");

            // With IsNewQueryOnly the return value is a two-element array of query name and model
            // string, e.g. ["Q1","<model>"]; otherwise it is just the model string.
            if (IsNewQueryOnly)
            {
                Response.Write("[" + Sequence.Web.Utility.JsUtil.EncloseJsValueString(DataSourceEditor.QueryName) + ",");
                Response.Write(Sequence.Web.Utility.JsUtil.EncloseJsValueString(DataModelString) + "];");
            }
            else
            {
                Response.Write(Sequence.Web.Utility.JsUtil.EncloseJsValueString(DataModelString));
            }
            Response.Write(";\n");

            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ending the response stops further page processing, so only this script page reaches
            // the browser.
            Response.End();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        #region IComponentWizardView Members

        /// <summary>
        /// Both flags return false; saving and cancelling are handled by this page's own Finish and
        /// Cancel handlers.
        /// </summary>
        public bool AutoAttachSaveEvents
        {
            get { return false; }
        }

        public bool AutoAttachCancelEvents
        {
            get { return false; }
        }

        public WizardForm Wizard
        {
            get { return WizardForm; }
        }

        public void SaveTo(object component)
        {
            // nothing to do ...
        }

        #endregion
    }
}
