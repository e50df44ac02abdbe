/*
 * Page for adding a WCF consumer service record inside a TableAddPage master, with a
 * WcfConsumerDisco control as the editor. The heading and script variables are set on the first
 * request, and the master's Add button is wired on each Page_Load. A click on a valid page saves
 * through the control and moves to the data view. ThreadAbortException is swallowed, and any other
 * error is shown through IUIService so the user can correct the form.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Web;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel.Tables
{
	public class AddWCFConsumerService : TableAddBasePage 
	{
		//-----------------------------------------------------------------------------
		//
		//	Controls
		//
		//-----------------------------------------------------------------------------

        protected Label lblTableName;
		/// <summary>
		/// Editor control that holds the consumer's details; Save persists them.
		/// </summary>
		protected WcfConsumerDisco WcfConsumerDiscoControl;

		//-----------------------------------------------------------------------------
		//	Properties
		//-----------------------------------------------------------------------------

		private WcfConsumerDisco WcfConsumerDisco
		{
			// Private alias for WcfConsumerDiscoControl, used by the Add handler.
			get { return WcfConsumerDiscoControl; }
		}

		//-----------------------------------------------------------------------------
		//
		//	Event Handlers
		//
		//-----------------------------------------------------------------------------

		protected void Page_Load(object sender, EventArgs e)
		{
            // Titles and script variables are needed only on the first request.
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // Subscribed on every load because each request builds a new page instance.
            this.Master.AddButtonClick += this.Master_AddButtonClick;
		}

        /// <summary>
        /// Sets the title of the page.
        /// </summary>
        protected override void SetTitles()
        {
            // With no format provider, this uses the current culture.
            lblTableName.Text = string.Format("{0}: {1}",
                RsFieldLabels.AddRecordTo, RsTableNames.WCFConsumerServices);
        }

        /// <summary>
        /// Sets the Css of the page.
        /// </summary>
        protected override void SetStyles()
        {
            // Registered under the key "serviceModelcss", the same key the other consumer pages
            // use.
            DesignUtils.RegisterStyleSheet(Page, "serviceModelcss", "~/Web/UI/Resources/Styles/ServiceModel/ServiceModel.css");
        }

		protected override void OnPreRender(EventArgs e)
		{
			// Only calls the base; nothing page-specific happens before rendering.
			base.OnPreRender(e);
		}

		private void Master_AddButtonClick(object sender, EventArgs e)
		{
			// Stops before saving when any validator failed.
			if (! Page.IsValid)
				return;

            // A ThreadAbortException from Save or RedirectDataViewPage is ignored, and any other
            // exception goes to ShowError.
            try
            {
                this.WcfConsumerDisco.Save();
                RedirectDataViewPage();
            }
			catch (System.Threading.ThreadAbortException) { }
			catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
		}
	
		//-----------------------------------------------------------------------------
		//
		//	Properties
		//
		//-----------------------------------------------------------------------------

		new public TableAddPage Master { get { return (TableAddPage)base.Master; } }
	}
}
