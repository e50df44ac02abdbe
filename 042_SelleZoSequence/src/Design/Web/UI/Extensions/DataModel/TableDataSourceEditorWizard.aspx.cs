/*
 * Runs a two-page wizard for creating or editing a table data source, opened as a modal dialog
 * from the data sources list. On the first request it reads the options from the query string,
 * deserializes the data model and chooses the footer buttons; its wizard event handlers are
 * attached on every request. Next and OK check the properties page and pass its values to the
 * entity editor page; Back carries the edited query name back. Finish and OK end by writing a
 * small script page that sets window.returnValue and closes the dialog, and Cancel closes it
 * without a value.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	using System;
	using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Web.Utility;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling.Emit;
    using ValidationSummary = SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary;

	public class TableDataSourceEditorWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
	{
		protected ValidationSummary PageValidationSummary;

		protected WizardForm WizardForm;

		protected WizardTemplatedPage DataSourceTablePropertiesPage;

		protected WizardTemplatedPage DataSourceEditorPage;

		protected System.Web.UI.UpdateProgress UpdateProgress1;

        /// <summary>
        /// Both accessors look the controls up by ID on a fixed wizard page, index 0 for properties
        /// and index 1 for the editor, so the page order must not change.
        /// </summary>
        private TableDataSourceQueryProperties DataSourceProperties
        {
            get
            {
                return WizardForm.WizardPages[0].FindControl<TableDataSourceQueryProperties>("TableDataSourceQueryPropertiesControl");
            }
        }

        private TableDataSourceEntityEditor DataSourceEditor
        {
            get
            {
                return WizardForm.WizardPages[1].FindControl<TableDataSourceEntityEditor>("TableDataSourceEntityEditorControl");
            }
        }

        protected override bool HostRequired
        {
            get { return true; }
        }
        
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

        /// <summary>
        /// Registers the validation summary as a host service once the host exists.
        /// </summary>
        public override void OnHostCreated()
        {
            base.OnHostCreated();
            Host.AddService(typeof(ValidationSummary), PageValidationSummary);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Options come from the query string only on the first request; later postbacks read
            // IsNew and IsNewQueryOnly back from view state.
            if (!IsPostBack)
			{
                DataSourcesOptions RequestOptions = new DataSourcesOptions(this, Request.Url.Query);

                IsNew = RequestOptions.IsNew;
                IsNewQueryOnly = RequestOptions.IsNewQueryOnly;

                DataModel = Utils.DataModelDeserializer(RequestOptions.Object);
                DataSourceProperties.QueryName = RequestOptions.QueryName;
                DataSourceProperties.IsNew = IsNew;

                var Page = WizardForm.WizardPages[0] as WizardTemplatedPage;
                var OkCancelPlaceHolder = Page.FooterTemplateContainer.FindControl<PlaceHolder>("OkCancelPlaceHolder");
                var NextCancelPlaceHolder = Page.FooterTemplateContainer.FindControl<PlaceHolder>("NextCancelPlaceHolder");
                // A new-query-only dialog finishes on the first page with OK, so only one of the
                // two footer button sets is shown.
                OkCancelPlaceHolder.Visible = IsNewQueryOnly;
                NextCancelPlaceHolder.Visible = !IsNewQueryOnly;
           }
            // Handlers are attached on every request, postbacks included, so the wizard buttons
            // raise their events.
            WizardForm.BackButtonClick += OnWizardFormBackButtonClick;
            WizardForm.NextButtonClick += OnWizardFormNextButtonClick;
            WizardForm.OkButtonClick += OnWizardFormOkButtonClick;
            WizardForm.CancelButtonClick += OnCancelButtonClick;
            WizardForm.FinishButtonClick += OnFinishButtonClick;
        }

        /// <summary>
        /// Moves to the editor page only when the page is valid and the properties update succeeds;
        /// the editor receives the properties with a final true argument that OK does not pass.
        /// </summary>
        private void OnWizardFormNextButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            if (Page.IsValid && DataSourceProperties.DoUpdate())
            {
                DataSourceEditor.SetProperties(
                    DataSourceProperties.QueryName,
                    DataSourceProperties.IsNew,
					DataSourceProperties.IsExternal,
                    DataSourceProperties.TableName,
                    DataSourceProperties.ConnectionName,
					true
                );
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Back is only allowed from the editor page; the editor's query name is saved and pushed
        /// back into the properties page.
        /// </summary>
        private void OnWizardFormBackButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            if (WizardForm.ActivePageIndex == 1)
            {
                QueryName = DataSourceEditor.QueryName;
                DataSourceProperties.UpdateQueryName(QueryName);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            if (Page.IsValid && DataSourceProperties.DoUpdate())
            {
                DataSourceEditor.SetProperties(
                    DataSourceProperties.QueryName,
                    DataSourceProperties.IsNew,
					DataSourceProperties.IsExternal,
                    DataSourceProperties.TableName,
                    DataSourceProperties.ConnectionName
                );
                WriteResponse();
            }
        }
        
        private void OnFinishButtonClick(object sender, EventArgs e)
        {
            WriteResponse();
        }

        private void WriteResponse()
        {
            // Nothing is written while either page or the editor's data model fails validation, so
            // the dialog stays open.
            if(!Page.IsValid || !DataSourceEditor.Page.IsValid || !DataSourceEditor.ValidateDataModel())
            {
                return;
            }

            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            // A new-query-only dialog returns a two-item array of query name and model string;
            // otherwise only the model string is returned.
            if (IsNewQueryOnly)
            {
                Response.Write("[" + JsUtil.EncloseJsValueString(DataSourceEditor.QueryName) + ",");
                Response.Write(JsUtil.EncloseJsValueString(DataModelString) + "];");
            }
            else
            {
                Response.Write(JsUtil.EncloseJsValueString(DataModelString));
            }
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ending the response stops the normal page output, so only the script page reaches
            // the dialog.
            Response.End();
        }

        /// <summary>
        /// Closes the dialog without setting window.returnValue.
        /// </summary>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        #region IComponentWizardView Membres

        /// <summary>
        /// The wizard's save and cancel events are handled here, so the host is told not to attach
        /// its own.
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
            get
            {
                return WizardForm;
            }
        }

        #endregion

        #region IComponentDesignerView Membres

        public void SaveTo(object component)
        {
        }

        #endregion
    }
}
