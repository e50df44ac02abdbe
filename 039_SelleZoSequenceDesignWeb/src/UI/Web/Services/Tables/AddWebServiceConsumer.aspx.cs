using System;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services.Tables
{
    /// <summary>
    /// Page for adding a web service consumer
    /// </summary>
    public class AddWebServiceConsumer : TableAddBasePage
    {
        #region Web-controls

        /// <summary>
        /// the label of the table name that comes from the resource file with some additional text
        /// </summary>
        protected Label lblTableName;

        /// <summary>
        /// Edits the consumer definition through its discovery control.
        /// </summary>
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
            // Titles and script variables are set only on the first request; the handler is
            // attached on every request because event subscriptions do not survive postbacks.
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // Must be attached before the master raises its button events, which happen after
            // Load.
            Master.AddButtonClick += Master_AddButtonClick;
        }
        #endregion Events

        #region Methods

        /// <summary>
        /// Sets the text of all the labels of the item
        /// </summary>
        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.WebServiceConsumers);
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
            base.OnPreRender(e);
        }

        void Master_AddButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                WsConsumerDisco.Save();

                // The redirect ends the response with ThreadAbortException, which is ignored
                // below.
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // This exception is thrown by the Response.End method, ignoring as this is intentional...
            }
            catch (Exception ex)
            {
                // Save errors are displayed and the user stays on the add page.
                GetService<IUIService>().ShowError(ex);
            }
        }
        #endregion Methods

        public TableAddPage Master
        {
            get { return ((TableAddPage)base.Master); }
        }
    }
}
