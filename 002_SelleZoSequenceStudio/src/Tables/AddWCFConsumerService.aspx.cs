/*
 * Adds a WCF consumer service record through a WcfConsumerDisco control. The first request sets
 * the title and client variables. On every request the page hooks the master's Add click. When
 * validation passes, that click saves the control and redirects to the data view; failures are
 * shown through the IUIService.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using SelleZo.Sequence.Studio.BasePages;
using System;
using System.Threading;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AddWCFConsumerService : BasePages.TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected WcfConsumerDisco WcfConsumerDiscoControl;

		private WcfConsumerDisco WcfConsumerDisco { get { return this.WcfConsumerDiscoControl; } }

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
			lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.WCFConsumerServices);
		}

		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}
				
		private void Master_AddButtonClick(object sender, EventArgs e)
		{
			// If any validator on the page failed, nothing is saved and the page simply renders
			// again.
			if (!Page.IsValid)
				return;

			try
			{
				WcfConsumerDisco.Save();
				RedirectDataViewPage();
			}
			catch (ThreadAbortException)
			{

			}
			catch (Exception ex) 
			{
				var uiService = GetService<IUIService>();
				uiService.ShowError(ex);
			}
        }
    }
}
