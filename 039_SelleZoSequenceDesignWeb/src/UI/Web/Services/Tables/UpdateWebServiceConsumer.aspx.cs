using System;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;

using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services.Tables
{
    /// <summary>
    /// Page for updating a web service consumer
    /// </summary>
    public class UpdateWebServiceConsumer : TableUpdateBasePage
    {
        #region Web-controls

        /// <summary>
        /// the label of the table name that comes from the resource file with some additional text
        /// </summary>
        protected Label lblTableName;

        protected WsConsumerDisco WsConsumerDiscoControl;

        WsConsumerDisco WsConsumerDisco
        {
            get { return WsConsumerDiscoControl; }
        }
        #endregion Web-controls

        #region Events

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Titles are set only on the first request and are kept in view state afterwards.
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // Subscribed on every request because event handlers are not kept across postbacks.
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
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.WebServiceConsumers);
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
            // The existing consumer is loaded once, by the page's Id, on the first request only,
            // so postbacks keep the user's edits.
            if (!IsPostBack)
            {
                var control = WsConsumerDisco;

                // A null result leaves the control without a definition.
                WebServiceConsumerDefinition proxy = WebServiceConsumerDefinition.GetWebServiceConsumer(this, Id);

                if (proxy != null)
                {
                    // A copy is handed to the control so its edits stay apart from the object
                    // returned by the lookup.
                    control.Definition = (WebServiceConsumerDefinition)proxy.Clone();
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
                // On success the redirect aborts the thread, which the first catch absorbs.
                WsConsumerDisco.Save();

                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // This exception is thrown by the Response.End method, ignoring as this is intentional...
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
