/*
 * Code-behind of the page that shows one job definition's run history: the job's name, status
 * labels and a grid of past runs. OnInit refuses anyone who is not an administrator or developer.
 * On the first request the page emits jobHost and jobId script variables. The grid's data source
 * builds its context from the internal Jobs entity model and filters by the job's id. Captions,
 * empty-grid text and right-to-left direction come from localized resources.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	/// <summary>
	/// Represents the window to browse job run history.
	/// </summary>
	public class JobRunHistory : ComponentPage<JobDefinition>
	{
		protected System.Web.UI.WebControls.Literal PageTitleLiteral;
		protected System.Web.UI.HtmlControls.HtmlGenericControl PageBody;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.ScriptManager PageScriptManager;
		protected System.Web.UI.WebControls.Literal JobNameLiteral;
		protected System.Web.UI.WebControls.PlaceHolder JobStatusPlaceHolder;
		protected System.Web.UI.WebControls.Literal StateLiteral;
		protected System.Web.UI.WebControls.Image StatusLoadingImage;
		protected System.Web.UI.WebControls.Literal NextRunTimeLiteral;
		protected System.Web.UI.WebControls.Literal HistoryLiteral;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.AjaxLoadingPanel JobRunHistoryGridLoadingPanel;
		protected SelleZo.Rad.Web.UI.RadGrid JobRunHistoryGrid;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource JobRunHistoryGridDataSource;

		/// <summary>
		/// A static constructor runs before the first instance is created, so the job definition
		/// resolution service is initialized before any page uses it.
		/// </summary>
		static JobRunHistory()
		{
			JobDefinitionResolutionService.EnsureInitialized();
		}

		public override WebDesignerWindowType WindowType
		{
			get
			{
				return WebDesignerWindowType.View;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			// The check runs before base.OnInit, so an unauthorized request fails before the base
			// page initializes.
			EnsurePermissions();
			
			base.OnInit(e);
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Handlers are attached on every request, postbacks included, because event
			// subscriptions do not persist between requests.
			this.JobRunHistoryGrid.ItemCreated += this.OnJobRunHistoryGridItemCreated;
			this.JobRunHistoryGrid.DataBinding += this.OnJobRunHistoryGridDataBinding;
			this.JobRunHistoryGridDataSource.ContextCreating += this.OnJobRunHistoryGridDataSourceContextCreating;
			this.JobRunHistoryGridDataSource.Selecting += this.OnJobRunHistoryGridDataSourceSelecting;
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!this.IsPostBack)
			{
				JobDefinition component = this.Component;
				this.PageTitleLiteral.Text = component.Name + " History";
				this.JobNameLiteral.Text = component.Name;

				// jobHostName might be available in the request.
				string host = this.Request["jobHostName"];

				// Falls back to the host name stored on the job definition when the request
				// supplies none.
				if (string.IsNullOrEmpty(host))
				{
					host = component.HostName;

					if (string.IsNullOrEmpty(host))
					{
						// With no host from either source the page variables are not registered.
						base.OnPreRender(e);
						return;
					}
				}

				// The block is registered under the key PageVariables and defines two global
				// script variables; both values are passed through JsUtil.EncloseJsValueString
				// before being embedded.
				ClientScript.RegisterClientScriptBlock(typeof(Page), "PageVariables",
					"var jobHost = " + JsUtil.EncloseJsValueString(host) + ", jobId = " +
					JsUtil.EncloseJsValueString(component.Id.ToString()) + ";", true);
			}

			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Texts are set at render time, so they apply on every request, including postbacks.
			this.LocalizePage();

			base.Render(writer);
		}

		private void OnJobRunHistoryGridDataBinding(object sender, EventArgs e)
		{
			this.LocalizeJobHistoryGrid();
		}

		private void OnJobRunHistoryGridDataSourceContextCreating(object sender, EntityDataSourceContextEventArgs e)
		{
			// Each data context uses the model of the internal Jobs entity namespace, and this
			// page is passed to the context manager.
			EntityDataModel dataModel = base.GetService<IEntityDataModelService>().GetDataModel((EntityNamespace)"sys.internal:Jobs");

			e.DataContext = DataContextManager.CreateDataContext(dataModel, this);
		}

		private void OnJobRunHistoryGridDataSourceSelecting(object sender, EntityDataSourceSelectEventArgs e)
		{
			// Limits the selected rows to runs of the job shown on this page.
			e.WhereParameters["jobId"] = base.Component.Id;
		}

		#region Event Handlers.

		private void OnJobRunHistoryGridItemCreated(object sender, GridItemEventArgs e)
		{
			if (e.Item is GridHeaderItem)
			{
				// Header cells are looked up by the column names Started, Duration, Result and
				// Error. Each cell's first control is cast to a LinkButton, and its text is
				// replaced with a localized caption.
				GridHeaderItem main = e.Item as GridHeaderItem;

				((LinkButton)main["Started"].Controls[0]).Text = DesignRs.JobRunHistoryJobRunHistoryGridHeaderStarted;
				((LinkButton)main["Duration"].Controls[0]).Text = DesignRs.JobRunHistoryJobRunHistoryGridHeaderDuration;
				((LinkButton)main["Result"].Controls[0]).Text = DesignRs.JobRunHistoryJobRunHistoryGridHeaderResult;
				((LinkButton)main["Error"].Controls[0]).Text = DesignRs.JobRunHistoryJobRunHistoryGridHeaderError;
			}
		}

		#endregion

		private void EnsurePermissions()
		{
			AuthenticatedUser user = SecurityManager.CurrentAuthenticatedUser;

			if (user == null || (!user.IsAdministrator && !user.IsDeveloper))
			{
				throw new UnauthorizedAccessException();
			}
		}

		private void LocalizePage()
		{
			StateLiteral.Text = DesignRs.JobRunHistoryStateLiteralText;
			HistoryLiteral.Text = DesignRs.JobRunHistoryHistoryLiteralText;
			NextRunTimeLiteral.Text = DesignRs.JobRunHistoryNextRunTimeLiteralText;

			// In right-to-left cultures, both the page body and the grid's master table switch to
			// RTL.
			if (GlobalizationInfo.Current.IsRightToLeft)
			{
				this.PageBody.Attributes["dir"] = "rtl";
				this.JobRunHistoryGrid.MasterTableView.Dir = GridTableTextDirection.RTL;
			}
		}

		private void LocalizeJobHistoryGrid()
		{
			JobRunHistoryGrid.MasterTableView.NoRecordsText = DesignRs.JobRunHistoryJobRunHistoryGridNoMasterRecordsText;

			if (GlobalizationInfo.Current.IsRightToLeft)
			{
				this.JobRunHistoryGrid.MasterTableView.Dir = GridTableTextDirection.RTL;
			}
		}
	}
}
