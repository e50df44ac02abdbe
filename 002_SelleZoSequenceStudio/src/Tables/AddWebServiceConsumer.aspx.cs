/*
 * Adds a web service consumer record through a WsConsumerDisco control. The title and client
 * variables are set on the first request, and the Add click is hooked on every request. On a valid
 * postback the control is saved and the user is sent to the data view.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Web.Services;
using System;
using System.Threading;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AddWebServiceConsumer : BasePages.TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected WsConsumerDisco WsConsumerDiscoControl;

		private WsConsumerDisco WsConsumerDisco { get { return this.WsConsumerDiscoControl; } }

		public new TableAddPage Master
		{
			get
			{
				return (TableAddPage)base.Master;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				SetTitles();
				RegisterJavascriptVariables();
			}

			Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
		}

		protected override void SetTitles()
		{
			lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.WebServiceConsumers);
		}

		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}
				
		private void Master_AddButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				var wsConsumerDisco = WsConsumerDisco;
				wsConsumerDisco.Save();
				RedirectDataViewPage();
			}
			catch (ThreadAbortException)
			{

			}
			catch (Exception ex) 
			{
				// Errors other than the ThreadAbortException that ends a redirected response are
				// shown through the IUIService, and the user stays on the page.
				var uiService = GetService<IUIService>();
				uiService.ShowError(ex);
			}
        }
    }
}
