/*
 * Edits a web service listener definition with a WsListenerEditor control. On the first request a
 * clone of the listener for Id is put in the editor. A valid update click saves through the editor
 * and redirects to the data view, and failures are shown through IUIService.
 */
using System;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Design.Web.UI.Web.Services;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.Studio.Resources;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateWebServiceListener : TableUpdateBasePage
    {
        protected Label lblTableName;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected WsListenerEditor WsListenerControl;

        private WsListenerEditor WsListener { get { return WsListenerControl; } }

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
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.WebServiceListeners);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Fetched only on the first request, so postbacks keep the user's edits; a null
                // result leaves the editor unset.
                var webServiceListener = WebServiceListenerDefinition.GetWebServiceListener(this, Id);
                if (webServiceListener != null)
                {
                    WsListener.Definition = (WebServiceListenerDefinition)webServiceListener.Clone();
                }
            }
            base.OnPreRender(e);
        }

        #region Events
        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                // An invalid page returns before anything is saved.
                return;
            }
            try
            {
                WsListener.Save();
                // Any exception from Save or the redirect goes to the catch below and is shown
                // through IUIService.
                RedirectDataViewPage();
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
