/*
 * Runs a modal dialog wizard that edits the query properties of a lookup-table data source in a
 * data model. On the first request it reads `DataSourcesOptions` from the URL query. It keeps
 * `IsNew` and `IsNewQueryOnly` in view state so they survive postbacks, deserializes `DataModel`,
 * and pushes the query name and the new/external flags into the properties control. On OK,
 * validation and the control's `DoUpdate` must both succeed. Only then does a script page return
 * the result to `window.returnValue` and close the dialog. Cancel closes the dialog without a
 * value.
 */
using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.Wizard;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class LookupTableDataSourceEditorWizard : DataModelBasePage, IComponentWizardView
    {
        protected ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage DataSourceTablePropertiesPage;
        protected UpdateProgress UpdateProgress1;

        /// <summary>
        /// Found by control id on the first wizard page each time it is read.
        /// </summary>
        LookupTableDataSourceQueryProperties DataSourceProperties
        {
            get
            {
                return WizardForm.WizardPages[0].FindControl<LookupTableDataSourceQueryProperties>("LookupTableDataSourceQueryPropertiesControl");
            }
        }

        protected override bool HostRequired
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Kept in session state under "SelectedQueryName", not view state, so any page in the same
        /// session shares it. A missing entry reads as an empty string.
        /// </summary>
        protected string QueryName
        {
            get
            {
                return Session["SelectedQueryName"] == null ? string.Empty : Session["SelectedQueryName"].ToString();
            }
            set
            {
                Session["SelectedQueryName"] = value;
            }
        }

        /// <summary>
        /// View state carries this flag across postbacks after the first request sets it from the
        /// query options.
        /// </summary>
        protected bool IsNew
        {
            get
            {
                return ViewState.Get<bool>("IsNew");
            }
            set
            {
                ViewState.Set<bool>("IsNew", value);
            }
        }

        protected bool IsNewQueryOnly
        {
            get
            {
                return ViewState.Get<bool>("IsNewQueryOnly");
            }
            set
            {
                ViewState.Set<bool>("IsNewQueryOnly", value);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Options are read only once. Later postbacks rely on the view-state flags and on the
            // state the properties control keeps for itself.
            if (!IsPostBack)
            {
                var options = new DataSourcesOptions(this, Request.Url.Query);
                IsNew = options.IsNew;
                IsNewQueryOnly = options.IsNewQueryOnly;
                DataModel = Utils.DataModelDeserializer(options.Object);
                // The control gets the query name from the options, not from the session-backed
                // `QueryName`.
                DataSourceProperties.QueryName = options.QueryName;
                DataSourceProperties.IsNew = IsNew;
                DataSourceProperties.IsExternal = options.IsExternal;
            }

            WizardForm.CancelButtonClick += OnCancelButtonClick;
            WizardForm.OkButtonClick += OnOkButtonClick;
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            // A failed update returns without writing anything, so the wizard renders again and
            // the dialog stays open.
            if (!DataSourceProperties.DoUpdate())
            {
                return;
            }

            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            // When only a new query was requested, the caller gets a two-element array, for
            // example `[encodedQueryName, encodedModel]`. Otherwise it gets just the encoded model
            // string.
            if (IsNewQueryOnly)
            {
                Response.Write("[" + JsUtil.EncloseJsValueString(DataSourceProperties.QueryName) + ",");
                Response.Write(JsUtil.EncloseJsValueString(DataModelString) + "];");
            }
            else
            {
                Response.Write(JsUtil.EncloseJsValueString(DataModelString));
            }
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ends the response here, so the script page is the whole reply.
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
        /// Both flags are false, which pairs with the manual handler wiring in `OnLoad`.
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
        }

        #endregion

    }
}
