/*
 * Edits an external assembly definition through an ExternalAssemblyEditor, titled with the
 * ExternalServiceConsumers table name. On the first request the definition for Id is fetched and a
 * clone of it is given to the editor. On a valid update click the editor saves it and the page
 * goes to the data view, and errors are shown through IUIService.
 */
using System;
using SelleZo.Sequence.Externals;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Design.Web.UI.Externals;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateExternalAssembly : TableUpdateBasePage
    {
        protected Label lblTableName;
        protected ExternalAssemblyEditor ExternalAssemblyEditorControl;

        private ExternalAssemblyEditor ExternalAssemblyEditor { get { return ExternalAssemblyEditorControl; } }

        public new TableUpdatePage Master { get { return (TableUpdatePage)base.Master; } }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }
            // Attached on every request so that the update postback finds its handler.
            Master.UpdateButtonClick += Master_UpdateButtonClick;
        }

        protected override void SetTitles()
        {
            // Labels
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.ExternalServiceConsumers);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Skipped on postbacks so the fetched definition does not replace the editor's state
            // before Save; a null lookup leaves the editor's Definition unset.
            if (!Page.IsPostBack)
            {
                var editor = ExternalAssemblyEditor;
                var external = ExternalAssemblyDefinition.GetExternalService(this, Id);
                if (external != null)
                {
                    editor.Definition = (ExternalAssemblyDefinition)external.Clone();
                }
            }
            base.OnPreRender(e);
        }

        #region Events
        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                var editor = ExternalAssemblyEditor;
                editor.Save();
                // A ThreadAbortException from the redirect is caught separately below, so it is
                // not shown as an error.
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                var uiService = GetService<IUIService>();
                uiService.ShowError(ex);
            }
        }
        #endregion
    }
}
