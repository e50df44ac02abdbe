/*
 * Page for editing an existing WCF consumer service, identified by the base page's Id, inside a
 * TableUpdatePage master. On the first request it sets the heading and script variables. Before
 * rendering it looks up the definition and gives a clone to the WcfConsumerDisco editor. Update on
 * a valid page saves through the editor and moves to the data view. Every exception from that step
 * is shown through IUIService.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Dynamic.Definitions;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Web;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel.Tables
{
	public class UpdateWCFConsumerService : TableUpdateBasePage 
	{
		//-----------------------------------------------------------------------------
		//
		//	Controls
		//
		//-----------------------------------------------------------------------------

        protected Label lblTableName;
		/// <summary>
		/// Editor control that receives the definition and saves it.
		/// </summary>
		protected WcfConsumerDisco WcfConsumerDiscoControl;

		//-----------------------------------------------------------------------------
		//	Properties
		//-----------------------------------------------------------------------------

		private WcfConsumerDisco WcfConsumerDisco
		{
			// Private alias for WcfConsumerDiscoControl, used in OnPreRender and the Update
			// handler.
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
            // Wired on every load because handlers are not kept between requests.
            this.Master.UpdateButtonClick += this.Master_UpdateButtonClick;
		}

        /// <summary>
        /// Sets the title of the page.
        /// </summary>
        protected override void SetTitles()
        {
            // Uses the current culture because no format provider is given.
            lblTableName.Text = string.Format("{0}: {1}",
                RsFieldLabels.UpdateTable, RsTableNames.WCFConsumerServices);
        }

        /// <summary>
        /// Sets the Css of the page.
        /// </summary>
        protected override void SetStyles()
        {
            // Registers the shared service-model stylesheet under key "serviceModelcss".
            DesignUtils.RegisterStyleSheet(Page, "serviceModelcss", "~/Web/UI/Resources/Styles/ServiceModel/ServiceModel.css");
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Loading only on the first request keeps postback edits from being overwritten.
            if (!Page.IsPostBack)
			{
				// Uses GetServiceConsumer, where the REST page uses GetRestServiceConsumer; a null
				// result leaves the editor without a definition.
				var definition = ServiceConsumerDefinition.GetServiceConsumer(this, Id);
				if (definition != null)
					this.WcfConsumerDisco.Definition = (ServiceConsumerDefinition)definition.Clone();
			}
            // Called after the editor has its definition.
            base.OnPreRender(e);
        }

		private void Master_UpdateButtonClick(object sender, EventArgs e)
		{
			// Returns without saving when validation failed.
			if (! Page.IsValid)
				return;

            // There is no separate ThreadAbortException catch here, so any exception from Save or
            // RedirectDataViewPage reaches ShowError.
            try
            {
                this.WcfConsumerDisco.Save();
                RedirectDataViewPage();
            }
			catch (Exception ex)
            {
                // The error is shown and the user stays on the form.
                this.GetService<IUIService>().ShowError(ex);
            }
        }

		//-----------------------------------------------------------------------------
		//
		//	Properties
		//
		//-----------------------------------------------------------------------------

        new public TableUpdatePage Master { get { return (TableUpdatePage)base.Master; } }
	}
}
