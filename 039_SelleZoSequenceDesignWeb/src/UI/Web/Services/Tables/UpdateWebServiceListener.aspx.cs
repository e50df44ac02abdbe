using System;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;

using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services.Tables
{
    /// <summary>
    /// Page for updating a web service listener
    /// </summary>
    public class UpdateWebServiceListener : TableUpdateBasePage
    {
        #region Web-controls

        /// <summary>
        /// the label of the table name that comes from the resource file with some additional text
        /// </summary>
        protected Label lblTableName;

        protected WsListenerEditor WsListenerControl;

        WsListenerEditor WsListener
        {
            get { return WsListenerControl; }
        }
        #endregion Web-controls

        #region Events

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set up only on the first request; the update handler must still be attached on each
            // one.
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            Master.UpdateButtonClick += Master_UpdateButtonClick;
        }
        #endregion Events

        #region Methods
        #region Additional Methods

        /// <summary>
        /// Sets the text of all the labels of the item
        /// </summary>
        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.WebServiceListeners);
        }

        /// <summary>
        /// Sets the Css styles.
        /// </summary>
        protected override void SetStyles()
        {
            DesignUtils.RegisterStyleSheet(Page, "servicescss", "~/Web/UI/Resources/Styles/Web/Services/Services.css");
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Loading happens only on the first request so that postbacks do not overwrite edits.
            if (!IsPostBack)
            {
                WebServiceListenerDefinition proxy = WebServiceListenerDefinition.GetWebServiceListener(this, Id);

                if (proxy != null)
                {
                    // The editor receives a clone, not the instance from the lookup.
                    WsListener.Definition = (WebServiceListenerDefinition)proxy.Clone();
                }
            }

            base.OnPreRender(e);
        }

        void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                WsListener.Save();

                // There is no ThreadAbortException catch here, so if the redirect ends the
                // response, the general catch below receives that exception.
                RedirectDataViewPage();
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex);
            }
        }

        #endregion

        #endregion Methods

        public TableUpdatePage Master
        {
            get { return ((TableUpdatePage)base.Master); }
        }
    }
}
