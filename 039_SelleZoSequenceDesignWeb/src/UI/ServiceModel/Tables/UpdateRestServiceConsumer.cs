/*
 * Page for editing an existing REST service consumer, identified by the base page's Id, inside a
 * TableUpdatePage master. On the first request it sets the heading and script variables. In
 * OnPreRender it looks up the definition and gives the details control a clone of it. A click on
 * Update with a valid page saves and moves to the data view. Errors other than
 * ThreadAbortException are shown through IUIService.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Web;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel.Tables
{
	public class UpdateRestServiceConsumer : TableUpdateBasePage
	{
		//-----------------------------------------------------------------------------
		//
		//	Controls
		//
		//-----------------------------------------------------------------------------

        protected Label lblTableName;
		protected RestServiceConsumerDetails RestDetails;

		//-----------------------------------------------------------------------------
		//
		//	Events
		//
		//-----------------------------------------------------------------------------

		protected override void OnLoad(EventArgs e)
		{
			// Runs only on the first request; postbacks keep what was set then.
			if (!IsPostBack)
			{
				SetTitles();
				RegisterJavascriptVariables();
			}
			// Subscribed on each load so the master's Update click reaches this page.
			this.Master.UpdateButtonClick += OnMasterUpdateButtonClick;
		}

        /// <summary>
        /// Sets the title of the page.
        /// </summary>
        protected override void SetTitles()
        {
            // Formatted with CurrentUICulture, giving "<UpdateTable label>: <table name>".
            lblTableName.Text = string.Format(CultureInfo.CurrentUICulture,
                "{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.WCFRestConsumerServices);
        }

        /// <summary>
        /// Sets the Css of the page.
        /// </summary>
        protected override void SetStyles()
        {
            // Uses the same stylesheet key as the other service-model pages.
            DesignUtils.RegisterStyleSheet(Page, "serviceModelcss", "~/Web/UI/Resources/Styles/ServiceModel/ServiceModel.css");
        }

		protected override void OnPreRender(EventArgs e)
		{
			// The definition is loaded only on the first request, so postbacks keep the user's
			// edits instead of reloading stored values.
			if (! IsPostBack)
			{
				// Looked up by Id; when nothing matches, RestDetails gets no definition.
				var definition = ServiceConsumerDefinition.GetRestServiceConsumer(this, Id);
				// The control receives a clone, not the object the lookup returned.
				if (definition != null)
					RestDetails.Definition = (ServiceConsumerDefinition)definition.Clone();
			}

			// Called after the definition is assigned, so it is in place before PreRender handlers
			// and child controls run.
			base.OnPreRender(e);
		}

		void OnMasterUpdateButtonClick(object sender, EventArgs e)
		{
            // Invalid input skips the save.
            if (!Page.IsValid)
                return;

            // ThreadAbortException is caught apart so it does not show as an error.
            try
            {
                RestDetails.Save();
                RedirectDataViewPage();
            }
			catch (System.Threading.ThreadAbortException) { }
			catch (Exception ex)
            {
                // Any other failure from Save is shown, and the page stays on the form.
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
