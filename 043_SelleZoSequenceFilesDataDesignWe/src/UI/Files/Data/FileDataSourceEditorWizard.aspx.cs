/*
 * Hosts the multi-page wizard dialog that creates or edits a file data source in a data model. The
 * first request reads its options and the serialized model from the query string. Which data
 * source is being edited, and whether it is new, are kept in view state across postbacks. Child
 * property editors register through IFileDataSourceEditor; on navigation and on finish the wizard
 * tells each of them, and then the query-properties control, to write into the data model.
 * Finishing or pressing OK emits a script that hands the serialized model back to the opener and
 * closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Files.Transfer.Design.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    public class FileDataSourceEditorWizard : DataModelBasePage, IComponentWizardView, IFileDataSourceEditor
    {
        /// <summary>
        /// The list is created in OnInit, so editors can only register after the page's Init phase.
        /// It is rebuilt on every request, so editors must register again on each postback.
        /// </summary>
        private List<IFileDataSourcePropertiesEditor> filePropertiesEditors;

        protected System.Web.UI.WebControls.Button preventDefaultFocus;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage FileDataSourceList;
        protected WizardTemplatedPage FileQueryProperties;
        protected WizardTemplatedPage FileDataSourceProperties;
        protected WizardTemplatedPage FileFieldsDefinition;
        protected System.Web.UI.UpdateProgress UpdateProgress1;

        /// <summary>
        /// Each child control is found anew on every access, inside its wizard page template.
        /// </summary>
        private FileTransferConnectionsList FileConnectionsList
        {
            get { return FileDataSourceList.FindControl<FileTransferConnectionsList>("FileConnectionsList"); }
        }

        private FileDataSourceQueryProperties QueryProperties
        {
            get { return FileQueryProperties.FindControl<FileDataSourceQueryProperties>("QueryProperties"); }
        }

        /// <summary>
        /// The data source is looked up by QueryName, ignoring case, among the model's file data
        /// sources. It returns null when QueryName is empty or nothing matches.
        /// </summary>
        private FileDataSourceDefinition DataSourceDefinition
        {
            get
            {
                if (String.IsNullOrEmpty(QueryName))
                {
                    return null;
                }

                return DataModel.DataSources.OfType<FileDataSourceDefinition>()
                                            .FirstOrDefault(ds => ds.Name.Equals(QueryName, StringComparison.OrdinalIgnoreCase));
            }
        }

        private bool IsNew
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
        /// The getter reads only view state, while the setter also writes to Session. Each
        /// assignment therefore updates both, and the Session copy outlives the page.
        /// </summary>
        private string QueryName
        {
            get { return ViewState.Get("QueryName", string.Empty); }
            set {
                Session["QueryName"] = value;
                ViewState.Set("QueryName", value);
            }
        }

        /// <summary>
        /// Both are always true, so the wizard's save and cancel events are wired up automatically.
        /// </summary>
        public bool AutoAttachSaveEvents
        {
            get { return true; }
        }

        public bool AutoAttachCancelEvents
        {
            get { return true; }
        }

        public WizardForm Wizard
        {
            get { return WizardForm; }
        }

        public void SaveTo(object component)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            filePropertiesEditors = new List<IFileDataSourcePropertiesEditor>();
        }

        /// <summary>
        /// On the first request only, the query string supplies IsNew, QueryName and
        /// IsNewQueryOnly, and the serialized model is turned back into DataModel. Later postbacks
        /// rely on view state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                var options = new DataSourcesOptions(this, Request.Url.Query);

                IsNew = options.IsNew;
                QueryName = options.QueryName;
                IsNewQueryOnly = options.IsNewQueryOnly;

                DataModel = Utils.DataModelDeserializer(options.Object);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Handlers are attached in CreateChildControls so they are in place on every request
            // before postback events are raised.
            Wizard.BackButtonClick += OnWizardBackButtonClick;
            Wizard.NextButtonClick += OnWizardNextButtonClick;
            Wizard.CancelButtonClick += OnWizardCancelButtonClick;
            Wizard.FinishButtonClick += OnWizardFinishButtonClick;
            Wizard.OkButtonClick += new EventHandler(OnWizardFormOkButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // On the first request, when editing an existing data source that has a connection,
            // the connection name is copied into both the connections list and the query
            // properties.
            if (!IsPostBack && DataSourceDefinition != null && !string.IsNullOrEmpty(DataSourceDefinition.ConnectionName))
            {
                FileConnectionsList.SelectedConnectionName =
                    QueryProperties.FileConnectionName = DataSourceDefinition.ConnectionName;
            }
        }

        /// <summary>
        /// UpdateDataModel always returns true, so only Page.IsValid decides whether the dialog
        /// closes.
        /// </summary>
        private void OnWizardFinishButtonClick(object sender, EventArgs e)
        {
            if (Page.IsValid && UpdateDataModel())
            {
                // For a new query, the return value is a two-element array holding the query name
                // and the serialized model. Otherwise it is just the serialized model.
                if(IsNewQueryOnly)
                {
                    this.ClientScript.RegisterClientScriptBlock(typeof(Page),
                                                                "close",
                                                                String.Format("window.returnValue = [{0}, {1}]; top.closeDialog(window);", 
                                                                              JsUtil.EncloseJsValueString(QueryName), 
                                                                              JsUtil.EncloseJsValueString(DataModelString)),
                                                                true);
                }
                else
                {
                    this.ClientScript.RegisterClientScriptBlock(typeof(Page),
                                                                "close",
                                                                String.Format("window.returnValue = {0}; top.closeDialog(window);", JsUtil.EncloseJsValueString(DataModelString)),
                                                                true);
                }
            }
        }

        /// <summary>
        /// Writes a minimal page whose script closes the dialog, then ends the response. Nothing
        /// else is rendered and no model changes are returned.
        /// </summary>
        private void OnWizardCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        /// <summary>
        /// Leaving page 1 saves the query properties only when the data source already exists.
        /// Leaving page 2 or later saves everything through UpdateDataModel.
        /// </summary>
        private void OnWizardBackButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            if (e.CurrentPageIndex == 1)
            {
                if (DataSourceDefinition != null)
                    QueryProperties.DoUpdate();
            }
            else if (e.CurrentPageIndex >= 2)
            {
                UpdateDataModel();
            }
        }

        /// <summary>
        /// Nothing is saved when validation fails. From page 0, only the chosen connection name is
        /// passed to the query properties; from page 1, the query properties are saved; from page
        /// 2, everything is saved.
        /// </summary>
        private void OnWizardNextButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            if (Page.IsValid)
            {
                if (e.CurrentPageIndex == 0)
                {
                    QueryProperties.FileConnectionName = FileConnectionsList.SelectedConnectionName;
                }
                else if (e.CurrentPageIndex == 1)
                {
                    QueryProperties.DoUpdate();
                }
                else if (e.CurrentPageIndex == 2)
                {
                    UpdateDataModel();
                }
            }
        }

        private void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            // The second Page.IsValid check reads validation state again after the editors have
            // updated the model.
            if (Page.IsValid)
                if (UpdateDataModel() && Page.IsValid)
                {
                    this.ClientScript.RegisterClientScriptBlock(typeof(Page),
                                                                "close",
                                                                String.Format("window.returnValue = {0}; top.closeDialog(window);", JsUtil.EncloseJsValueString(DataModelString)),
                                                                true);
                    return;
                }
        }

        /// <summary>
        /// Every registered editor writes its part first, then the query properties control writes
        /// its part. The result is always true.
        /// </summary>
        private bool UpdateDataModel()
        {
            foreach (IFileDataSourcePropertiesEditor editor in filePropertiesEditors)
            {
                editor.UpdateDataModel();
            }

            QueryProperties.DoUpdate();
            return true;
        }

        #region IFileDataSourceEditor Members

        void IFileDataSourceEditor.RegisterFileDataSourcePropertiesEditor(IFileDataSourcePropertiesEditor editor)
        {
            filePropertiesEditors.Add(editor);
        }

        string IFileDataSourceEditor.QueryName
        {
            get { return QueryName; }
            set { QueryName = value; }
        }

        SelleZo.Sequence.Files.Data.FileDataSourceDefinition IFileDataSourceEditor.DataSourceDefinition
        {
            get { return DataSourceDefinition; }
        }

        bool IFileDataSourceEditor.IsNew
        {
            get { return IsNew; }
        }

        void IFileDataSourceEditor.UpdateDataModel()
        {
            UpdateDataModel();
        }

        #endregion
    }
}
