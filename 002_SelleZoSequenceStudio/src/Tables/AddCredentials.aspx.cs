/*
 * Adds a credentials record through a run-as editor. The first request sets the title and client
 * variables. On the master page's Add click, once page validation passes, the editor is saved and
 * the user returns to the data view; other errors are shown through the IUIService.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Security;
using System;
using System.Threading;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AddCredentials : BasePages.TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected RunAsEditor CredentialControl;

		RunAsEditor RunAsEditor { get { return this.CredentialControl; } }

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

			// This is attached on each request, postbacks included, because handlers are not kept
			// between requests and the click fires after Load.
			Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
        }

		protected override void SetTitles()
		{
			lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.Credentials);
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
				RunAsEditor.Save();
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
