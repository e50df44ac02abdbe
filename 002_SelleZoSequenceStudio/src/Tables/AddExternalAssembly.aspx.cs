/*
 * Adds an external assembly record through an ExternalAssemblyEditor. The first request sets the
 * title and client variables. On the master's Add click, after page validation passes, the editor
 * is saved and the user is redirected to the data view. The title uses the
 * ExternalServiceConsumers table name.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Externals;
using SelleZo.Sequence.Studio.BasePages;
using System;
using System.Threading;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AddExternalAssembly : TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected ExternalAssemblyEditor ExternalAssemblyEditorControl;

		private ExternalAssemblyEditor ExternalAssemblyEditor { get { return this.ExternalAssemblyEditorControl; } }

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

			// This is attached on every request, postbacks included, because handlers are not kept
			// between requests and the button's click is raised after Load.
			Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
		}

		protected override void SetTitles()
		{
            lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.ExternalServiceConsumers);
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
				var editor = ExternalAssemblyEditor;
				editor.Save();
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
