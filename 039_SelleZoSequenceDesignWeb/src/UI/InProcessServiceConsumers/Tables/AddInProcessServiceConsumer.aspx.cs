/*
 * Adds an in-process service consumer record from the table add page. It sets a title naming the
 * table and registers the services stylesheet. The master page's Add button saves the editor and
 * redirects to the data view.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Design.Utils;

namespace SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers.Tables
{
	public class AddInProcessServiceConsumer : TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected InProcessConsumerEditor InProcessConsumerEditorControl;

		protected override void SetTitles()
		{
			lblTableName.Text = String.Format("{0}: {1}", RsFieldLabels.AddRecordTo,
				RsTableNames.InProcessServiceConsumers);

		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Attached in OnLoad so the handler is in place when the master raises the click later
			// in the postback.
			Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
		}

		protected override void SetStyles()
		{
			DesignUtils.RegisterStyleSheet(Page, "servicescss", "~/Web/UI/Resources/Styles/Web/Services/Services.css");
		}

		private void Master_AddButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				InProcessConsumerEditorControl.Save();
				// The redirect ends the response with ThreadAbortException, which is swallowed
				// below. Save errors are shown and the page stays.
				RedirectDataViewPage();
			}
			catch (System.Threading.ThreadAbortException)
			{ //Do Nothing            
			}
			catch (Exception x)
			{
				this.GetService<IUIService>().ShowError(x);
			}
		}

		public TableAddPage Master
		{
			get
			{
				return (TableAddPage)Page.Master;
			}
		}
	}
}
