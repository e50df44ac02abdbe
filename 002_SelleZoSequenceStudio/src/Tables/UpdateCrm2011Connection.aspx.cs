/*
 * Edits one CRM 2011 connection inside the TableUpdatePage master. On the first request it sets
 * the title and client variables. In PreRender it looks up the connection by Id and gives the
 * editor the definition's Clone(). Every request, postbacks included, subscribes to the master's
 * update button. The button's handler saves only when the page is valid, then redirects to the
 * data view.
 */
using System;
using SelleZo.Sequence.CrmConnector.Crm2011;
using SelleZo.Sequence.CrmConnector.Crm2011.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables
{
	public class UpdateCrm2011Connection : TableUpdateBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected CrmConnectionEditor CrmConnectionControl;

		private CrmConnectionEditor CrmConnection
		{
			get { return this.CrmConnectionControl; }
		}

		public new TableUpdatePage Master
		{
			get { return (TableUpdatePage)base.Master; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!this.IsPostBack)
			{
				this.SetTitles();

				this.RegisterJavascriptVariables();
			}

			Master.UpdateButtonClick += this.Master_UpdateButtonClick;
		}

		protected override void SetTitles()
		{
			this.lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.CRM2011Connections);
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				CrmConnectionDefinition definition = CrmConnectionDefinition.GetConnection(this.Id, this);

				if (definition != null)
				{
					CrmConnection.Definition = definition.Clone();
				}
			}

			base.OnPreRender(e);
		}

		private void Master_UpdateButtonClick(object sender, EventArgs e)
		{
			if (!this.Page.IsValid)
			{
				return;
			}

			try
			{
				CrmConnection.Save();

				this.RedirectDataViewPage();
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				IUIService uiService = this.GetService<IUIService>();
				uiService.ShowError(ex);
			}
		}
	}
}
