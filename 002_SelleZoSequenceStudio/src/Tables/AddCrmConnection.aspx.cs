/*
 * Adds a CRM connection record through the embedded connection editor. The page writes the "add
 * record to" heading on first load and subscribes to the master page's Add button on every load.
 * On a valid click the editor saves and the page redirects to the data view. Any other exception
 * goes to the UI service as an error message and the user stays on the page.
 */
using SelleZo.Sequence.CrmConnector.Design.Web.UI.Crm;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Studio.Utility;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables
{
    /// <summary>
    /// Add page for CrmConnections
    /// </summary>
    public partial class AddCrmConnection : TableAddBasePage
    {
        #region Private Properties
        private CrmConnectionEditor CrmConnection
        {
            get { return this.CrmConnectionControl; }
        }
        #endregion //Private Properties

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Forcing child controls in OnInit puts the editor control in the tree before posted
            // data is applied.
            EnsureChildControls();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }


            Master.AddButtonClick += Master_AddButtonClick;
        }
        /// <summary>
        /// Sets the titles.
        /// </summary>
        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.CRMConnections);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        private void Master_AddButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Save runs before the redirect, so a failed save throws into the catch below and
                // no redirect happens.
                CrmConnection.Save();
                // A redirect that ends the response can raise ThreadAbortException; the empty
                // handler below keeps it from being shown as an error.
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                IUIService ui = this.GetService<IUIService>();
                ui.ShowError(ex);
            }
        }

        /// <summary>
        /// Gets the master page of type AddUserPage.
        /// </summary>
        /// <value>The master.</value>
        public TableAddPage Master
        {
            get { return (TableAddPage)base.Master; }
        }
    }
}
