/*
 * Lists stuck workflow instances in a paged, sortable grid and applies bulk actions to the
 * selected rows. OnLoad points the grid's ObjectDataSource at InstancesDataViewManager, whose
 * GetView ignores its paging arguments and calls back into the page's GetData. GetData copies the
 * grid's page and sort state and the filter controls into the cached settings, then asks the view
 * service for the rows. View type, sort field and direction live in ViewState, and changing the
 * view type sends the grid back to its first page. The Retry, Resume, Delete and Abort buttons
 * loop over the selected rows, log and count failures per row, and report one summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Diagnostics.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Monitoring.Extensions;
using static SelleZo.Sequence.Studio.Util;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Views;
using SortDirection = SelleZo.Sequence.Views.SortDirection;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
	using GridBoundColumn = SelleZo.Rad.Web.UI.GridBoundColumn; using GridButtonColumn = SelleZo.Rad.Web.UI.GridButtonColumn; using GridDateTimeColumn = SelleZo.Rad.Web.UI.GridDateTimeColumn; using GridNumericColumn = SelleZo.Rad.Web.UI.GridNumericColumn; using GridTableView = SelleZo.Rad.Web.UI.GridTableView; // the Rad grid's own
	using Label = System.Web.UI.WebControls.Label; // the page's own web controls
	/// <summary>
	/// The page code behind for the stuck instance handling.
	/// </summary>
	public partial class ErrorHandling : Design.Web.UI.Administration.AdministrationSecuredPage
	{
		#region Members

		/// <summary>
		/// Built lazily by the Settings getter and held only for this page instance, so each
		/// request gets a fresh settings object that GetData fills before every query.
		/// </summary>
		private StuckWorkflowInstancesViewSettings settings;

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the type of the stuck instance view.
		/// </summary>
		/// <value>The type of the stuck instance view.</value>
		public StuckWorkflowInstanceViewType StuckWorkflowInstanceViewType
		{
			get
			{
				// A first visit with nothing in ViewState falls back to Failed.
				if (ViewState["StuckWorkflowInstanceViewType"] == null)
				{
					return StuckWorkflowInstanceViewType.Failed;
				}

				// The setter stores the enum, so ToString yields its name and Enum.Parse turns
				// that name back into the value.
				object type = Enum.Parse(typeof(StuckWorkflowInstanceViewType), ViewState["StuckWorkflowInstanceViewType"].ToString());
				return type != null && type is StuckWorkflowInstanceViewType ? (StuckWorkflowInstanceViewType)type : StuckWorkflowInstanceViewType.Failed;
			}
			set
			{
				// Only a real change resets paging through OnPropertyChanging. For example,
				// switching views while on page 4 returns the grid to page 1, but setting the same
				// value again keeps the page.
				if (StuckWorkflowInstanceViewType != value)
				{
					this.OnPropertyChanging();
				}

				ViewState["StuckWorkflowInstanceViewType"] = value;
			}
		}

		#endregion

		#region Protected properties

		/// <summary>
		/// Creates the child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// The workflow space data source is created in code, sorted by Name, and gets its data
			// context from dsWorkflowSpaces_ContextCreating.
			this.dsWorkflowSpaces = new DataSource();
			this.dsWorkflowSpaces.ID = "dsWorkflowSpaces";
			this.dsWorkflowSpaces.AutoSort = true;
			this.dsWorkflowSpaces.QueryName = "WorkflowSpaces";
			this.dsWorkflowSpaces.OrderBy = "Name";
			this.dsWorkflowSpaces.ContextCreating += new EventHandler<EntityDataSourceContextEventArgs>(dsWorkflowSpaces_ContextCreating);
		}

		public string SortExpression
		{
			get
			{
				if (ViewState["SortExpression"] == null)
				{
					// The default sort depends on the view: Failed sorts by fldid, and every other
					// view sorts by fldLastUpdated.
					return (StuckWorkflowInstanceViewType == StuckWorkflowInstanceViewType.Failed) ? "fldid" : "fldLastUpdated";
				}
				// SortCommand can store an empty string here, which is not null, so the view-based
				// default above no longer applies after that.
				return ViewState["SortExpression"] as string;
			}
			set
			{
				ViewState["SortExpression"] = value;
			}
		}

		public SortDirection SortDirection
		{
			get
			{
				if (ViewState["SortDirection"] == null)
				{
					// With no stored direction, rows come newest-first because the default is
					// Descending.
					return SortDirection.Descending;
				}

				return (SortDirection)ViewState["SortDirection"];
			}
			set
			{
				ViewState["SortDirection"] = value;
			}
		}

		/// <summary>
		/// Gets the settings.
		/// </summary>
		/// <value>The settings.</value>
		protected StuckWorkflowInstancesViewSettings Settings
		{
			get
			{
				if (this.settings == null)
				{
					// CreateSettings asks the view service for a new settings object, so the first
					// access in a request depends on that service being available.
					this.settings = this.CreateSettings();
				}

				return this.settings;
			}
		}

		/// <summary>
		/// Gets the stuck instances view service.
		/// </summary>
		/// <value>The service.</value>
		protected IStuckWorkflowInstancesViewService StuckWorkflowInstancesViewService
		{
			get
			{
				// The service is looked up from the engine on every access rather than cached.
				return WorkflowRuntime.Engine.GetServiceWithCheck<IStuckWorkflowInstancesViewService>();
			}
		}

		/// <summary>
		/// Gets the selected workflow instances.
		/// </summary>
		/// <value>The selected instances.</value>
		protected List<long> SelectedWorkflowInstances
		{
			get
			{
				// The hidden field holds a comma-separated id list, for example "12,15", which
				// becomes the list [12, 15].
				return instancesListHidden.Value.Split(',').Select(t => long.Parse(t)).ToList();
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns count of items.
		/// </summary>
		public ObjectDataReader GetData()
		{
			// An empty or non-numeric instance id leaves instanceId at 0.
			long instanceId = 0;
			long.TryParse(instanceIdTextBox.Text, out instanceId);

			// The grid's page index starts at zero while the settings page number starts at one,
			// so grid page 2 becomes PageNum 3.
			this.Settings.PageNum = this.instancesGridView.CurrentPageIndex + 1;
			this.Settings.PageSize = this.instancesGridView.PageSize;
			this.Settings.SortField = this.SortExpression;
			this.Settings.SortDirection = this.SortDirection;
			this.Settings.IncludeRowNumbers = false;
			this.Settings.StuckWorkflowInstanceViewType = this.StuckWorkflowInstanceViewType;
			this.Settings.WorkflowInstanceId = instanceId;
			// The space is matched by the combo box's displayed text, not by its value, and
			// Guid.Empty is used when no space has that name.
			this.Settings.WorkflowSpaceId = GetWorkflowSpaceId(workflowSpaceDropDown.Text);

			
				// Each date bound is copied only when a date is picked, so an unpicked bound keeps
				// whatever the settings object already holds.
				if (this.UpdatedFrom.SelectedDate.HasValue)
				{
					this.Settings.UpdatedFrom = this.UpdatedFrom.SelectedDate.Value;
				}
				if (this.UpdatedTo.SelectedDate.HasValue)
				{
					this.Settings.UpdatedTo = this.UpdatedTo.SelectedDate.Value;
				}

				if (this.CreatedFrom.SelectedDate.HasValue)
				{
					this.Settings.CreatedFrom = this.CreatedFrom.SelectedDate.Value;
				}
				if (this.CreatedTo.SelectedDate.HasValue)
				{
					this.Settings.CreatedTo = this.CreatedTo.SelectedDate.Value;
				}
		
			// The view service reads the filled settings and also records TotalRows on them, which
			// InstancesDataViewManager reads for the row count.
			return this.StuckWorkflowInstancesViewService.GetView(this.Settings);
			}

		/// <summary>
		/// Creates the settings.
		/// </summary>
		/// <returns></returns>
		protected StuckWorkflowInstancesViewSettings CreateSettings()
		{
			// The `as` cast returns null if the service hands back a different settings type.
			return this.StuckWorkflowInstancesViewService.CreateViewSettings() as StuckWorkflowInstancesViewSettings;
		}

		#endregion

		#region Event Handlers


		/// <summary>
		/// Handles the ItemDataBound event of the instancesGridView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="GridItemEventArgs"/> instance containing the event data.</param>
		protected void instancesGridView_ItemDataBound(object sender, GridItemEventArgs e)
		{
			// Only data rows are handled here; header, footer and pager rows skip this block.
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				var dataRow = (ObjectDataRecord)e.Item.DataItem;
				GridDataItem item = (GridDataItem)e.Item;

				// set the command argument
				var startDebugButton = item["DebugInstance"].Controls[0] as LinkButton;
				// The row's fldId becomes the link's argument, which instancesGridView_ItemCommand
				// parses back into the instance id.
				startDebugButton.CommandArgument = dataRow["fldId"].ToString();
				startDebugButton.ToolTip = "Debug in Process Lab";

				// The Activity column is left out for some view types, so it is looked up first.
				// Text over 35 characters is cut to 30 plus "...": a 40-character name shows as 33
				// characters, and a 33-character name stays as it is.
				if ((sender as RadGrid).MasterTableView.GetColumnSafe("Activity") != null && item["Activity"].Text.Length > 35)
				{
					item["Activity"].Text = item["Activity"].Text.Substring(0, 30) + "...";
				}
			}

			// The pager's page-size picker and its label are hidden, so PageSize stays at the
			// grid's configured value.
			if (e.Item is GridPagerItem)
			{
				GridPagerItem pagerItem = (GridPagerItem)e.Item;

				RadComboBox comboBox = pagerItem.FindControl<RadComboBox>("PageSizeComboBox");
				Label label = pagerItem.FindControl<Label>("ChangePageSizeLabel");
				if (comboBox != null)
				{
					comboBox.Visible = false;
					label.Visible = false;
				}

			}
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the viewTypeDropDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected void viewTypeDropDown_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			// For the view with value "2", an empty UpdatedTo is set to six months before now, so
			// that view starts limited to instances last updated before then.
			if (viewTypeDropDown.SelectedValue == "2")
			{
				if (!(UpdatedTo.SelectedDate.HasValue))
					UpdatedTo.SelectedDate = DateTime.Now.AddMonths(-6);
			}
			
			// The combo value ("1" to "4") is parsed as the enum's numeric value. Assigning it
			// resets paging when the view type changes, and the rebind then runs a new query.
			this.StuckWorkflowInstanceViewType =
				(StuckWorkflowInstanceViewType)Enum.Parse(typeof(StuckWorkflowInstanceViewType), this.viewTypeDropDown.SelectedValue);

			instancesGridView.Rebind();
		}

		/// <summary>
		/// Handles the SortCommand event of the instancesGridView control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The GridSortCommandEventArgs instance containing the event data.</param>
		protected void instancesGridView_SortCommand(object sender, GridSortCommandEventArgs e)
		{
			// A new sort always starts from the first page.
			instancesGridView.CurrentPageIndex = 0;

			SortExpression = e.SortExpression;
			switch (e.NewSortOrder)
			{
				case GridSortOrder.None:
					// When sorting is turned off, the field becomes an empty string and the
					// direction goes back to Descending. The other two cases keep the clicked
					// column and only set the direction.
					SortExpression = string.Empty;
					SortDirection = SortDirection.Descending;
					break;
				case GridSortOrder.Ascending:
					SortDirection = SortDirection.Ascending;
					break;
				case GridSortOrder.Descending:
					SortDirection = SortDirection.Descending;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Handles the IndexChanged event of the pager control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The GridPageChangedEventArgs instance containing the event data.</param>
		protected void instancesGridView_PageIndexChanged(object sender, GridPageChangedEventArgs e)
		{
			// Only the index is stored here; the grid's own rebind then calls GetData, which reads
			// this index.
			instancesGridView.CurrentPageIndex = e.NewPageIndex;
		}

		/// <summary>
		/// Handles the ItemCommand event of the instancesGridView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="GridCommandEventArgs"/> instance containing the event data.</param>
		protected void instancesGridView_ItemCommand(object sender, GridCommandEventArgs e)
		{			
			
			// activate the debugger
			if (e.CommandName == "StartDebugger")
			{
				long id = 0;
				// The argument is the fldId string set in instancesGridView_ItemDataBound. A value
				// that will not parse leaves id at 0, and that case is skipped below.
				long.TryParse((string)e.CommandArgument, out id);

				
				if (id != 0)
				{

					var executionService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>();

					WorkflowInstance wi = executionService.GetWorkflowInstance(id);

					// An id that parses but matches no instance produces an error message instead
					// of an attempt to debug.
					if (wi != null)
					{
						this.AttachDebugger(wi);
					}
					else
					{
						this.GetService<IUIService>()
							.ShowError(string.Format("Workflow instance with id {0} does not exist", id));
					}
				}
			}
			
		}

		protected void btnFilter_Click(object sender, EventArgs e)
		{
			// The compare validators must pass before the filter runs; when they do, the grid goes
			// back to page 1 and queries with the current filter controls.
			if (Page.IsValid)
			{
				instancesGridView.CurrentPageIndex = 0;
				instancesGridView.Rebind();
			}
		}
		
		protected void Unnamed_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
		{
			string error = e.Exception.Message;
		}

		protected void btnReset_Click(object sender, EventArgs e)
		{

			// The reset clears the combo's items along with the date, id and space filters, then
			// puts back only the space named by the query string below.
			workflowSpaceDropDown.Items.Clear();
			workflowSpaceDropDown.Text = "";
			UpdatedFrom.SelectedDate = null;
			UpdatedTo.SelectedDate = null;
			CreatedFrom.SelectedDate = null;
			CreatedTo.SelectedDate = null;
			instanceIdTextBox.Text = "";

			// The first combo item is selected again, and the view type is set to Failed directly,
			// because setting the index in code does not raise SelectedIndexChanged.
			viewTypeDropDown.SelectedIndex = 0;

			// Controls are re-enabled here because OnLoad disables them while the instance id box
			// holds text, and that box has just been cleared.
			workflowSpaceDropDown.Enabled = 
				CreatedFrom.Enabled =
				CreatedTo.Enabled = 
				UpdatedTo.Enabled =
				UpdatedFrom.Enabled = true;

			this.StuckWorkflowInstanceViewType = StuckWorkflowInstanceViewType.Failed;

			// This repeats OnLoad's first-visit step so the space from the query string stays
			// selected after a reset.
			var wfSpace = GetWorkflowSpaceName(Request.QueryString["workflowSpaceId"]);
			if (!string.IsNullOrEmpty(wfSpace))
			{
				RadComboBoxItem item = new RadComboBoxItem(wfSpace, Request.QueryString["workflowSpaceId"]);
				workflowSpaceDropDown.Items.Add(item);
				workflowSpaceDropDown.SelectedValue = Request.QueryString["workflowSpaceId"];
				workflowSpaceDropDown.Text = wfSpace;
			}


			instancesGridView.CurrentPageIndex = 0;
			instancesGridView.Rebind();
		}

		protected void imgAbort_Click(object sender, EventArgs e)
		{
			int errorCount = 0;
			
			// Abort, Delete, Resume and Retry all follow the same pattern: each selected row is
			// handled in its own try block, so one failure does not stop the rest, and the counts
			// go to ShowIndicatorOnAction.
			var selectedItems = instancesGridView.MasterTableView.GetSelectedItems();

			int length = selectedItems.Length;
			foreach (GridDataItem item in selectedItems)
			{
				long id = 0;
				try
				{
					// The data key read from the row must hold a long for this cast. If the cast
					// fails, id is still 0 in the log message below.
					id = (long)item.GetDataKeyValue("fldid");
					var executionService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>();
					executionService.AbortWorkflowInstance(id);
				}
				catch (Exception ex)
				{
					// The failure is logged with the id and counted, and the loop moves on to the
					// next row.
					DiagnosticUtility.EventLog.LogError(string.Format("Failed on abort instance #:{0}.", id), ex);
					errorCount++;
				}
			}

			ShowIndicatorOnAction(OperationType.Abort, errorCount, length);

			// The grid is rebound once after all rows are handled, so it shows the new state of
			// the instances.
			instancesGridView.Rebind();
		}

		protected void imgDelete_Click(object sender, EventArgs e)
		{
			int errorCount = 0;
			
			var selectedItems = instancesGridView.MasterTableView.GetSelectedItems();

			int length = selectedItems.Length;

			// Each selected row is deleted separately, and a failed delete is logged and counted
			// without stopping the loop.
			foreach (GridDataItem item in selectedItems)
			{

				long id = 0;
				try
				{
					id = (long)item.GetDataKeyValue("fldid");
					var executionService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>();
					executionService.DeleteWorkflowInstance(id);
				}
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(string.Format("Failed on delete instance #:{0}.", id), ex);
					errorCount++;
				}
			}

			ShowIndicatorOnAction(OperationType.Delete, errorCount, length);

			instancesGridView.Rebind();
		}

		protected void imgResume_Click(object sender, EventArgs e)
		{
			int errorCount = 0;
			
			var selectedItems = instancesGridView.MasterTableView.GetSelectedItems();

			int length = selectedItems.Length;

			foreach (GridDataItem item in selectedItems)
			{ 
			
				long id = 0;
				try
				{
					id = (long)item.GetDataKeyValue("fldid");
					var debugService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDebuggingService>();
					// Continue asks the debugging service to resume the instance, and the grid is
					// rebound after each successful resume.
					debugService.Continue(id);
					instancesGridView.Rebind();
				}
				catch(Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(string.Format("Failed on forced resume instance #:{0}.", id), ex);
					errorCount++;
				}

			}

			// The result message uses the "Forced resume" or "resumed" wording.
			ShowIndicatorOnAction(OperationType.ForceResume, errorCount, length);
		}

		protected void imgRetry_Click(object sender, EventArgs e)
		{
			
			int errorCount = 0;
			
			var selectedItems = instancesGridView.MasterTableView.GetSelectedItems();

			int length = selectedItems.Length;

			foreach (GridDataItem item in selectedItems)
			{
				long id = 0;
				try
				{
					id = (long)item.GetDataKeyValue("fldid");
					var executionService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>();
					var wi = executionService.GetWorkflowInstance(id);

					// The last activity instance whose result is Faulted is taken. If there is
					// none, the next line throws and the row is logged and counted as a failure.
					var lastFailedActivityInstnce = (from m in wi.ActivityInstances where m.Result == ActivityInstanceResult.Faulted select m).LastOrDefault();
					var executor = lastFailedActivityInstnce.GetExecutor<IRetryableActivityExecutor>();
					// If there is no retryable executor, or CanRetry is false, the row is left as
					// it is and does not count as a failure.
					if (executor != null && executor.CanRetry())
					{
						executor.Retry();
						instancesGridView.Rebind();
					}
				}
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(string.Format("Failed on retry instance #:{0}.", id), ex);
					errorCount++;
				}
			}

			ShowIndicatorOnAction(OperationType.Retry, errorCount, length);
		}
		/// <summary>
		/// Called when [property changing].
		/// </summary>
		protected virtual void OnPropertyChanging()
		{
			// Runs before a view type change is stored, so the next query starts at the first page
			// of the new view.
			this.instancesGridView.CurrentPageIndex = 0;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The space combo is emptied on every load, including postbacks. Only the first visit
			// adds items below.
			this.workflowSpaceDropDown.Items.Clear();
			if (!IsPostBack)
			{
				// The values "1" to "4" are parsed later as the numeric values of
				// StuckWorkflowInstanceViewType.
				this.viewTypeDropDown.Items.Add(new RadComboBoxItem("Stalled Processes due to failure", "1"));
				this.viewTypeDropDown.Items.Add(new RadComboBoxItem("Abandoned Processes", "2"));
				this.viewTypeDropDown.Items.Add(new RadComboBoxItem("Compensated Processes", "3"));
				this.viewTypeDropDown.Items.Add(new RadComboBoxItem("Stalled Processes due to unassigned tasks", "4"));

				// Reading a space from the query string can redirect to the error page when the
				// user lacks View permission on it.
				var wfSpace = GetWorkflowSpaceName(Request.QueryString["workflowSpaceId"]);
				if (!string.IsNullOrEmpty(wfSpace))
					this.workflowSpaceDropDown.Items.Add(new RadComboBoxItem(wfSpace, Request.QueryString["workflowSpaceId"]));
			}


			// The data source is rebuilt on every load because these settings are not stored in
			// ViewState.
			dsInstances.EnablePaging = true;

			// The data source creates its object by type name, and dsInstances_ObjectCreating
			// supplies an instance that holds this page. The parameter names must match GetView's
			// parameters: startRows, maxRows and sortExpression.
			dsInstances.TypeName = typeof(InstancesDataViewManager).AssemblyQualifiedName;
			this.dsInstances.SelectMethod = "GetView";
			this.dsInstances.SelectCountMethod = "GetRowsCount";
			this.dsInstances.ObjectCreating += new ObjectDataSourceObjectEventHandler(dsInstances_ObjectCreating);
			dsInstances.MaximumRowsParameterName = "maxRows";
			dsInstances.StartRowIndexParameterName = "startRows";
			dsInstances.SortParameterName = "sortExpression";

			// While an instance id is entered, the space and date filters are disabled, because
			// searching by id replaces them.
			workflowSpaceDropDown.Enabled =
			CreatedFrom.Enabled =
			CreatedTo.Enabled =
			UpdatedTo.Enabled =
			UpdatedFrom.Enabled = instanceIdTextBox.Text == string.Empty;
			

			// The "from" validators compare against today's date, formatted with the server's
			// short date pattern.
			UpdatedFromValidator.ValueToCompare = DateTime.Today.ToShortDateString();
			CreatedFromValidator.ValueToCompare = DateTime.Today.ToShortDateString();
			
			// Makes the hidden id list available to client script.
			this.RegisterControlOnClient(this.instancesListHidden);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Selects the wording used in the result message after a bulk action.
		/// </summary>
		private enum OperationType
		{
			Delete,
			ForceResume,
			Abort,
			Retry
		}

		/// <summary>
		/// Uses selectedItems minus errorCount as the success count. For example, 5 selected with 2
		/// failures reads "Abort succeeded on 3 items, but failed on 2 items."
		/// </summary>
		private void ShowIndicatorOnAction(OperationType operation, int errorCount, int selectedItems)
		{
			if (errorCount > 0)
			{
				string op = string.Empty;
				switch (operation)
				{
					case OperationType.Abort:
						op = "Abort";
						break;

					case OperationType.Delete:
						op = "Delete";
						break;

					case OperationType.ForceResume:
						op = "Forced resume";
						break;

					case OperationType.Retry:
						op = "Retry";
						break;
				}



				// The message is shown through the UI service, and its text points the user to the
				// event log, where each failed row was written.
				GetService<IUIService>()
					.ShowError(
						string.Format("{0} succeeded on {1} items, but failed on {2} items.\nSee the event log for more details.", op, selectedItems - errorCount, errorCount));
			}
			else
			{
				// Zero failures includes the case where no rows were selected, which still shows
				// the success message.
				string op = string.Empty;
				switch (operation)
				{
					case OperationType.Abort:
						op = "aborted";
						break;

					case OperationType.Delete:
						op = "deleted";
						break;

					case OperationType.ForceResume:
						op = "resumed";
						break;

					case OperationType.Retry:
						op = "retried";
						break;
				}
				
				// The success text is also sent through ShowError, the only display call this page
				// uses.
				GetService<IUIService>().ShowError(string.Format("Successfully {0} all selected items", op));
			}
			
		}

		/// <summary>
		/// Handles the ObjectCreating event of the objectDataSource control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.ObjectDataSourceEventArgs"/> instance containing the event data.</param>
		private void dsInstances_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
		{
			// Columns are rebuilt before every select so they match the current view type, since
			// the Activity column depends on it.
			CreateColumns();
			// The manager keeps a reference to this page, which lets its GetView read the grid and
			// filter state through GetData.
			e.ObjectInstance = new InstancesDataViewManager(this, WorkflowRuntime.Engine);
		}

		/// <summary>
		/// Opens the workflow debugger.
		/// </summary>
		/// <param name="workflowInstance">The instance.</param>
		private void AttachDebugger(WorkflowInstance workflowInstance)
		{
			try
			{
				// The debugger is attached before the client script is registered, so a failed
				// attach leaves no script behind.
				var debuggingService = GetService<IWorkflowDebuggingService>();

				debuggingService.AttachDebugger(workflowInstance.Id);

				// The script passes the last activity instance's Id and ActivityId to the client
				// DebugInstance function; an instance with none yet registers no script.
				var lastActivityInstance = workflowInstance.ActivityInstances.LastOrDefault();
				if (lastActivityInstance == null)
					return;

				System.Web.UI.ScriptManager.RegisterStartupScript(
					updatePanel,
					typeof(Control),
					"startDebugger",
					string.Format("DebugInstance({0},'{1}',{2},'{3}');", workflowInstance.Id, workflowInstance.WorkflowId, lastActivityInstance.Id, lastActivityInstance.ActivityId),
					true);
			}
			catch (Diagnostics.Exceptions.WorkflowInstanceAlreadyAttachedException ex)
			{
				GetService<IUIService>().ShowError(ex.Message);
			}
		}

		private void ShowError(string error)
		{
			var us = GetService<IUIService>();
			us.ShowError(error);
		}

		private void CreateColumns()
		{
			// Clearing first keeps repeated selects from adding a second set of columns.
			instancesGridView.MasterTableView.Columns.Clear();

			GridTableView mtv = instancesGridView.MasterTableView;

			GridClientSelectColumn selectColumn = new GridClientSelectColumn();

			GridNumericColumn id = new GridNumericColumn();
			GridBoundColumn workflow = new GridBoundColumn();
			GridDateTimeColumn createdDate = new GridDateTimeColumn();
			GridDateTimeColumn updatedDate = new GridDateTimeColumn();
			GridButtonColumn buttonColumn = new GridButtonColumn();


			// Column order is: selection checkbox, id, workflow, created, updated, Activity (only
			// in some views) and the debug link.
			mtv.Columns.Add(selectColumn);

			mtv.Columns.Add(id);

			mtv.Columns.Add(workflow);

			mtv.Columns.Add(createdDate);
			mtv.Columns.Add(updatedDate);
			id.HeaderText = "Instance ID";
			id.UniqueName = "InstanceID";
			id.DataField = "fldId";
			id.SortExpression = "fldId";

			workflow.HeaderText = "Workflow";
			workflow.UniqueName = "Workflow";
			workflow.DataField = "fldName";
			workflow.SortExpression = "fldName";

			createdDate.HeaderText = "Created At";
			createdDate.UniqueName = "CreatedAt";
			createdDate.DataField = "fldCreationDate";
			createdDate.SortExpression = "fldCreationDate";

			updatedDate.HeaderText = "Updated At";
			updatedDate.UniqueName = "UpdateAt";
			updatedDate.DataField = "fldLastUpdated";
			updatedDate.SortExpression = "fldLastUpdated";

			// The Activity column is added for every view type except AbandonedProcess.
			if (StuckWorkflowInstanceViewType != StuckWorkflowInstanceViewType.AbandonedProcess && mtv.Columns.FindByUniqueNameSafe("Activity") == null)
			{
				GridBoundColumn activity = new GridBoundColumn();
				
				mtv.Columns.Add(activity);
				activity.HeaderText = "Activity";
				activity.UniqueName = "Activity";
				// Shows fldPending but sorts by fldName.
				activity.DataField = "fldPending";
				activity.SortExpression = "fldName";
				activity.ItemStyle.Width = Unit.Pixel(200);
				activity.HeaderStyle.Width = Unit.Pixel(200);
			}


			// The unique name DebugInstance and the command name StartDebugger must stay in step
			// with instancesGridView_ItemDataBound and instancesGridView_ItemCommand.
			mtv.Columns.Add(buttonColumn);

			buttonColumn.HeaderText = "Debug Instance";
			buttonColumn.UniqueName = "DebugInstance";
			buttonColumn.ButtonType = GridButtonColumnType.LinkButton;
			buttonColumn.CommandName = "StartDebugger";
			// The non-breaking spaces give the link a clickable width, and the CSS class supplies
			// the image.
			buttonColumn.Text = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
			buttonColumn.ButtonCssClass = "image debugInstance";
			buttonColumn.ItemStyle.Width = Unit.Pixel(90);
			buttonColumn.HeaderStyle.Width = Unit.Pixel(90);
			buttonColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
		}

		protected void dsWorkflowSpaces_ContextCreating(object sender, EntityDataSourceContextEventArgs e)
		{
			// The workflow space source always queries the "sys:System" data model.
			var dataModelSvc = GetService<IEntityDataModelService>();
			var dataModel = dataModelSvc.GetDataModel((EntityNamespace)"sys:System");

			e.DataContext = DataContextManager.CreateDataContext(dataModel, this);
		}

		private Guid GetWorkflowSpaceId(string name)
		{
			// SingleOrDefault throws if two spaces share the name, and returns null if none
			// matches.
			var space = this.Engine.GetService<IWorkflowDefinitionService>()
				.WorkflowSpaces.Where(m => m.Name == name).SingleOrDefault();

			return space == null ? Guid.Empty : space.Id;
		}

		private string GetWorkflowSpaceName(string id)
		{
			Guid spaceId;
			string name = string.Empty;
			// An id that is not a GUID returns an empty string, while a GUID that finds no space
			// returns null. Callers check both with IsNullOrEmpty.
			if (Guid.TryParse(id, out spaceId))
			{
				var space = this.Engine.GetService<IWorkflowDefinitionService>().GetWorkflowSpace(spaceId);
				// A failed View permission check sends the user to the error page.
				if (!HasDesignTimePermissions(space, WorkflowDesignTimeAuthorizedActions.View))
				{
					RedirectToErrorPageWhenNoSufficientPermissions();
				}
				name = space == null ? null : space.Name;
			}

			return name;
		}
		#endregion

		/// <summary>
		/// A view manager class for custom data manager.
		/// </summary>
		private class InstancesDataViewManager
		{
			/// <summary>
			/// Created anew for each select by dsInstances_ObjectCreating.
			/// </summary>
			private IServiceProviderEx provider;
			private ErrorHandling page;
			/// <summary>
			/// Holds the total row count from the last GetView on this object, returned by
			/// GetRowsCount.
			/// </summary>
			private int rowsCount;

			/// <summary>
			/// Initializes a new instance of the <see cref="InstancesDataViewManager"/> class.
			/// </summary>
			/// <param name="page">The page.</param>
			/// <param name="provider">The provider.</param>
			public InstancesDataViewManager(ErrorHandling page, IServiceProviderEx provider)
			{
				this.page = page;
				this.provider = provider;
			}

			/// <summary>
			/// Gets a paged view of the data.
			/// </summary>
			/// <param name="startRows">The start rows index.</param>
			/// <param name="maxRows">Maximum number of rows to show.</param>
			/// <param name="sortExpression">The sort Expression.</param>
			/// <returns>An IEnumerable list of the query</returns>
			public System.Collections.IEnumerable GetView(int startRows, int maxRows, string sortExpression)
			{
				System.Collections.IEnumerable result = null;
				// Paging and sorting come from the page's grid and ViewState, not from these
				// arguments. The reader is copied into a list before it is disposed.
				using (ObjectDataReader reader = page.GetData())
				{
					result = reader.Cast<object>().ToList();
					// TotalRows is read only after the view service has filled the settings during
					// GetData.
					rowsCount = page.Settings.TotalRows;
				}
				return result;
			}

			/// <summary>
			/// Fetched the number of rows of the query.
			/// </summary>
			/// <returns>An int containing the number of rows of the query</returns>
			public int GetRowsCount()
			{
				// The value is only meaningful after GetView has run on this same object; before
				// that it is 0.
				return rowsCount;
			}
		}
	}
}
