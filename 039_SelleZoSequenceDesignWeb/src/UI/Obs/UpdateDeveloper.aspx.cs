/*
 * Edits which user holds the developer flag. On the first load it reads the current developer id
 * from the Id parameter, checks that user is a developer, preselects them in a combo box filled
 * from the ViewActiveEmployees query, and stores the id in view state. On update, if a different
 * user was picked, the old user's flag is cleared and the new one's set, and the page then
 * redirects; failures become alerts. A nested data context manager makes providers eagerly include
 * every association of each query's element type.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Administration;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
	public class UpdateDeveloper : TableUpdateBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected DataManagerControl dmDataManager;

		protected System.Web.UI.WebControls.Label lblDeveloper;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox cmbDeveloper;
		protected RequiredFieldValidator rfvDeveloper;

		protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsDevelopers;
		/// <summary>
		/// Unboxing a missing view state entry throws, so this can only be read after GetPageData
		/// stored it; the update handler's catch turns that into the failed-save alert.
		/// </summary>
		private int OldDeveloperId
		{
			get { return (int)ViewState["OldDeveloperId"]; }
			set { ViewState["OldDeveloperId"] = value; }
		}

		private class TableDataContextManager : DataContextManager
		{
			internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider) : base(primaryModel, serviceProvider) { }

			protected override IEntityProvider CreateQueryProvider(SelleZo.Sequence.Data.Modeling.EntityModel model)
			{
				IEntityProvider provider = base.CreateQueryProvider(model);
				EntityLoadOptions loadOptions = provider.LoadOptions;
				// Every association of every query in the model's default container is included,
				// so related entities load together with the query results.
				foreach (var query in model.DefaultContainer.Queries)
				{
					foreach (var association in query.ElementType.Associations)
					{
						loadOptions.Include(association);
					}
				}

				return provider;
			}
		}

		public new TableUpdatePage Master
		{
			get
			{
				return (TableUpdatePage)base.Master;
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			ValidateSession();

			if (!IsPostBack)
			{
				// Only the first request loads the current developer; postbacks rely on view state
				// and the combo's posted value.
				GetPageData();
			}

			Master.UpdateClientClick = string.Empty;
			// Subscribed on every request because event handlers are not kept between requests.
			Master.UpdateButtonClick += new EventHandler<EventArgs>(btnUpdate_Click);
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			

		}

		private void GetPageData()
		{
			lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Developers);
			rfvDeveloper.ErrorMessage = RsAlerts.DeveloperEmpty;

			if (this.Permission != TablePermissionAccess.None)
			{
				try
				{
					lblDeveloper.Text = RsFieldLabels.Developer;

					// Parsing, lookup and the developer check all run inside the try, so a bad Id
					// or a non-developer is only logged and the combo stays unselected.
					OldDeveloperId = int.Parse(Request["Id"]);
					IUserInfo selectedDeveloper = this.ObsService.GetUserByUserId(OldDeveloperId);
					if (!selectedDeveloper.IsDeveloper) throw new InvalidOperationException(selectedDeveloper.DisplayName + " is not a developer.");
					cmbDeveloper.SelectedValue = selectedDeveloper.UserId.ToString();
					cmbDeveloper.Text = selectedDeveloper.DisplayName;
				}
				catch (Exception ex)
				{
					Util.LogError(ex, "Tables/UpdateDeveloper.aspx", "GetPageData");
				}					
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Set again before rendering because GetPageData, which also sets it, runs only on the
			// first request.
			rfvDeveloper.ErrorMessage = RsAlerts.DeveloperEmpty;
		}

		#region Button events

		private void GenerateErrorMessage(string Message)
		{
			StringBuilder sbMessage = new StringBuilder();
			sbMessage.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			sbMessage.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(Message, false));
			sbMessage.Append("//-->\n</script>\n");

			// ScriptManager registration lets the alert reach the client on partial-page postbacks
			// as well.
			ScriptManager.RegisterStartupScript(this, typeof(Page), "Failed to Update", sbMessage.ToString(), false);
		}

		protected void btnUpdate_Click(object sender, System.EventArgs e)
		{			
			try
			{
				var newDeveloperId = int.Parse(cmbDeveloper.SelectedValue);
				// Picking the same user skips both calls and only redirects. For example, with an
				// old id of 12 and a new id of 15, the flag is cleared on 12 and then set on 15.
				if (newDeveloperId != OldDeveloperId)
				{
					this.ObsService.SetDeveloper(OldDeveloperId, false);
					this.ObsService.SetDeveloper(newDeveloperId, true);
				}

				//Redirect to DataView page
				this.RedirectDataViewPage();
			}
			catch (Exception ex)
			{
				// Error text containing "UNIQUE" in any letter case shows the record-exists alert;
				// every other failure, including an unparsable selection, shows the failed-save
				// alert.
				if (ex.Message.IndexOf("UNIQUE", StringComparison.InvariantCultureIgnoreCase) != -1)
				{
					this.GenerateErrorMessage(RsAlerts.RecordAlreadyExistsInTable);
				}
				else
				{
					this.GenerateErrorMessage(RsAlerts.FailedSaveDataToTable);
				}
			}
		}

		protected void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
		{
			EntityDataModel model = this.Engine.GetService<IEntityDataModelService>().GetDataModel(EntityNamespace);
			// The engine is passed as the service provider, and the model is the entity data model
			// for this page's EntityNamespace.
			e.DataContextManager = new TableDataContextManager(model, Engine);
		}

		#endregion

		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// Set after the base call so the data source behind the developer combo queries
			// ViewActiveEmployees.
			dsDevelopers.QueryName = "ViewActiveEmployees";
		}
	}
}
