/*
 * Updates an existing in-process service consumer from the table update page. On the first
 * request, the definition for the page's Id is cloned into the editor. The master's Update button
 * then saves it and redirects to the data view, and save errors are shown on the page.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.InProcessServiceConsumers;
using SelleZo.Sequence.Design.Utils;

namespace SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers.Tables
{
	public class UpdateInProcessServiceConsumer : TableUpdateBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected InProcessConsumerEditor InProcessConsumerEditorControl;

		protected override void SetTitles()
		{
			lblTableName.Text = String.Format("{0}: {1}", RsFieldLabels.UpdateTable,
				RsTableNames.InProcessServiceConsumers);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			Master.UpdateButtonClick += new EventHandler<EventArgs>(Master_UpdateButtonClick);
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Loaded only on the first request so the posted editor state survives later
			// postbacks. A missing definition leaves the editor empty.
			if (!Page.IsPostBack)
			{
				InProcessConsumerEditor editor = InProcessConsumerEditorControl;

				InProcessServiceConsumerDefinition definition = InProcessServiceConsumerDefinition
					.GetInProcessServiceConsumer(this, Id);
				if (definition != null)
				{
					// The editor works on a clone, so edits never touch the fetched object.
					editor.Definition = (InProcessServiceConsumerDefinition)definition.Clone();
				}
			}
			base.OnPreRender(e);
		}

		protected override void SetStyles()
		{
			DesignUtils.RegisterStyleSheet(Page, "servicescss", "~/Web/UI/Resources/Styles/Web/Services/Services.css");
		}

		private void Master_UpdateButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				InProcessConsumerEditorControl.Save();
				// The redirect ends the response through ThreadAbortException, which is caught
				// below and ignored. Other exceptions go to the UI service.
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

		public TableUpdatePage Master
		{
			get
			{
				// The cast expects the page to run under the TableUpdatePage master, and any other
				// master makes it throw.
				return (TableUpdatePage)Page.Master;
			}
		}
	}
}
