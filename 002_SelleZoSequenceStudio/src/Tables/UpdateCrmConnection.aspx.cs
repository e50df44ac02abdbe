/*
 * Edits one CRM connection inside the TableUpdatePage master. On the first request it sets the
 * title and registers client variables. PreRender looks up the definition with GetConnection(page,
 * Id), and if one is found the editor receives its Clone() cast back to CrmConnectionDefinition.
 * The update button's handler saves through the editor only when validation passed, then returns
 * to the data view page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.CrmConnector;
#region NAMESPACES

using Forms = SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using Design = SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Studio.Controls;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Studio.Components;

#endregion NAMESPACES

namespace SelleZo.Sequence.Studio.Tables
{
	public class UpdateCrmConnection : TableUpdateBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected Design.UI.WebControls.ValidationSummary ValidationSummary1;
		protected SelleZo.Sequence.CrmConnector.Design.Web.UI.Crm.CrmConnectionEditor CrmConnectionControl;

		private SelleZo.Sequence.CrmConnector.Design.Web.UI.Crm.CrmConnectionEditor CrmConnection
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

			// Subscribes on every request, postbacks included, so the master's update button
			// reaches this page's handler when it is clicked.
			Master.UpdateButtonClick += this.Master_UpdateButtonClick;
		}

		protected override void SetTitles()
		{
			this.lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.CRMConnections);
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				CrmConnectionDefinition definition = CrmConnectionDefinition.GetConnection(this, this.Id);

				if (definition != null)
				{
					CrmConnection.Definition = (CrmConnectionDefinition)definition.Clone();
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
				this.CrmConnection.Save();

				this.RedirectDataViewPage();
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				Design.IUIService uiService = this.GetService<Design.IUIService>();
				uiService.ShowError(ex);
			}
		}
	}
}
