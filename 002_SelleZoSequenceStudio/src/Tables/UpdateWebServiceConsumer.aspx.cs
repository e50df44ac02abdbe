/*
 * Edits a web service consumer definition with a WsConsumerDisco control. The first request loads
 * a clone of the definition for Id into it. A valid update click saves through the control and
 * then redirects, and errors are shown through IUIService.
 */
using System;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Design.Web.UI.Web.Services;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables
{
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web;
    public partial class UpdateWebServiceConsumer : TableUpdateBasePage
    {
        protected Label lblTableName;
        protected WsConsumerDisco WsConsumerDiscoControl;

        private WsConsumerDisco WsConsumerDisco { get { return WsConsumerDiscoControl; } }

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
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.WebServiceConsumers);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Only the first request loads data, so a postback cannot overwrite the editor's
            // values before Save.
            if (!Page.IsPostBack)
            {
                var editor = WsConsumerDisco;
                var ws = WebServiceConsumerDefinition.GetWebServiceConsumer(this, Id);
                if (ws != null)
                {
                    // The editor receives a clone, not the fetched instance; nothing is set when
                    // no consumer exists for Id.
                    editor.Definition = (WebServiceConsumerDefinition)ws.Clone();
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
                var editor = WsConsumerDisco;
                editor.Save();
                // A ThreadAbortException from the redirect is caught separately below, so it is
                // not shown to the user as an error.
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
