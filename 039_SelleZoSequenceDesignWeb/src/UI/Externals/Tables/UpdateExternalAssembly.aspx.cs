/*
 * Code-behind for the page that edits an existing external assembly record through an
 * ExternalAssemblyEditor inside a TableUpdatePage master. On the first request, PreRender looks up
 * the definition by the page's Id and gives the editor a clone of it. On every load the master's
 * Update button is wired to a handler that validates, saves and redirects to the data view.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.XPath;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Externals.Resources;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Externals;
using SelleZo.Sequence.Business.Externals;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources.WSDLAssembly;

namespace SelleZo.Sequence.Design.Web.UI.Externals.Tables
{
    public partial class UpdateExternalAssembly : TableUpdateBasePage
    {
        #region Properties

        private ExternalAssemblyEditor ExternalAssemblyEditor
        {
            get
            {
                return ExternalAssemblyEditorControl;
            }
        }

        #endregion

        #region Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // Handlers are not kept across requests, so this runs on postbacks too. The Update
            // click would do nothing without it.
            Master.UpdateButtonClick += new EventHandler<EventArgs>(Master_UpdateButtonClick);
        }
        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.ExternalServiceConsumers);
        }
        protected override void OnPreRender(EventArgs e)
        {
            // The definition is loaded only on the first request, not again on postbacks.
            if (!IsPostBack)
            {
                var editor = ExternalAssemblyEditor;

                // Uses the Id of the page.
                var def = ExternalAssemblyDefinition.GetExternalService(this, Id);

                // When no definition is found for the Id, the editor's Definition is left unset.
                if (def != null)
                {
                    // The editor receives a clone of the definition rather than the object
                    // returned by GetExternalService.
                    editor.Definition = (ExternalAssemblyDefinition)def.Clone();
                }
            }

            base.OnPreRender(e);
        }

        protected override void SetStyles()
        {
            DesignUtils.RegisterStyleSheet(Page, "externalscss", "~/Web/UI/Resources/Styles/Externals/Externals.css");
        }

        #endregion

        #region Event Handlers

        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            // When validation fails the method returns before Save, so nothing is written.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                ExternalAssemblyEditor.Save();
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Typed access to the master page. The cast throws if this page is hosted in a master
        /// other than TableUpdatePage.
        /// </summary>
        public new TableUpdatePage Master
        {
            get
            {
                return (TableUpdatePage)base.Master;
            }
        }

        #endregion


    }
}
