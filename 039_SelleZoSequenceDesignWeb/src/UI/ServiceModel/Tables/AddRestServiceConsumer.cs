/*
 * Page for adding a REST service consumer record inside a TableAddPage master. The heading and
 * script variables are set on the first request, and the master's Add button is wired on every
 * load. A click on a valid page saves through RestDetails and moves to the data view. Other errors
 * are shown through IUIService and the user stays on the form.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Web;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel.Tables
{
	public class AddRestServiceConsumer : TableAddBasePage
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
			// The heading and script variables are set only on the first request, not again on
			// postbacks.
			if (!IsPostBack)
			{
				SetTitles();
				RegisterJavascriptVariables();
			}
			// This runs on each load because event subscriptions do not carry over between
			// requests.
			this.Master.AddButtonClick += OnMasterAddButtonClick;
		}

        /// <summary>
        /// Sets the title of the page.
        /// </summary>
        protected override void SetTitles()
        {
            // Invariant culture formatting, giving "<AddRecordTo label>: <table name>".
            lblTableName.Text = string.Format(CultureInfo.InvariantCulture,
                "{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.WCFRestConsumerServices);
        }

		protected override void SetStyles()
		{
			DesignUtils.RegisterStyleSheet(Page, "serviceModelcss", "~/Web/UI/Resources/Styles/ServiceModel/ServiceModel.css");
		}

		void OnMasterAddButtonClick(object sender, EventArgs e)
		{
			// An invalid page returns without saving, and the validators show their messages.
			if (!Page.IsValid)
				return;

			// ThreadAbortException from Save or RedirectDataViewPage is swallowed so it never
			// reaches ShowError.
			try
			{
				RestDetails.Save();
				RedirectDataViewPage();
			}
			catch (System.Threading.ThreadAbortException) { }
			catch (Exception ex)
			{
				// The error is shown to the user, who stays on the form.
				GetService<IUIService>().ShowError(ex);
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
