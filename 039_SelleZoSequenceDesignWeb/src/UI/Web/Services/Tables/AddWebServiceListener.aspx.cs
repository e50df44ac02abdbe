using System;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;

using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services.Tables
{
    /// <summary>
    /// Page for adding a web service listener
    /// </summary>
    public class AddWebServiceListener : TableAddBasePage
    {
        #region Web-controls

        /// <summary>
        /// the label of the table name that comes from the resource file with some additional text
        /// </summary>
        protected Label lblTableName;

        /// <summary>
        /// Editor control for the listener definition being added.
        /// </summary>
        protected WsListenerEditor WsListenerControl;

        WsListenerEditor WsListener
        {
            get { return WsListenerControl; }
        }
        #endregion Web-controls

        #region Methods

        #region ASP.Net Methods

        /// <summary>
        /// Called when [init].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Forces the child controls to be created during Init so the editor exists before view
            // state and posted data are applied.
            EnsureChildControls();
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // Re-attached on every request; the master raises the add click after Load.
            Master.AddButtonClick += Master_AddButtonClick;
        }

        #endregion ASP.Net Methods

        #region Additional Methods

        /// <summary>
        /// Sets the text of all the labels of the item
        /// </summary>
        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.WebServiceListeners);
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
            // With invalid input nothing is saved and the page renders with its validators.
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                WsListener.Save();

                // The redirect ends the response and raises ThreadAbortException, caught just
                // below.
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // This exception is thrown by the Response.End method, ignoring as this is intentional...
            }
            catch (Exception ex)
            {
                // Other errors, such as a failed save, are reported and the page stays open.
                GetService<IUIService>().ShowError(ex);
            }
        }

        #endregion Additional Methods

        public TableAddPage Master
        {
            get { return ((TableAddPage)base.Master); }
        }

        #endregion Methods
    }
}
