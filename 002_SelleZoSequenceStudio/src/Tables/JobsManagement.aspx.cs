/*
 * Shows the job definitions of one chosen jobs host in a grid and lets administrators and
 * developers start, stop, enable, disable, delete and edit them. On the first render it fills the
 * host combo box and builds JobManagementItem rows by merging the design-time job definitions with
 * the runtime JobData read from that host's management client. It keeps those rows in view state,
 * where later postbacks read them back through NeedDataSource. Each grid command calls the job
 * service, then patches the matching row or reloads the whole list, then rebinds. Row binding
 * decides which action buttons are live from the row's Status string and Enable flag, and it
 * registers client script for rows whose host state does not yet match their Enable flag.
 */
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Design.Activities;
using SelleZo.Sequence.Design.Messages;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Design;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Management;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Image = System.Web.UI.WebControls.Image;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.Localization.Routed;
using SelleZo.Sequence.Web;
using System.Web;
using System.Web.Services;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Studio.Tables
{
	using EntityQueryPage = SelleZo.Sequence.Studio.BasePages.EntityQueryPage; // the Studio's own base page, not 039's
	public class JobsManagement : EntityQueryPage
	{
		protected HtmlGenericControl body;
		protected HtmlForm form1;
		protected Label tableNameLabel;
		protected Label JobsHostLabel;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox jobsHostComboBox;
		protected LinkButton RefreshGridLinkButton;
		protected HtmlGenericControl MainContainer;
		protected RadScriptManager RadScriptManager2;
		protected UpdatePanel JobsDefinitionUpdatePanel;
		protected RadGrid JobsDefinitionRadGrid;
		protected Label MessagesLabel;
		protected RadWindow JobsHistoryRadWindow;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Button addButton;
		protected UpdateProgress UpdateProgress1;

		/// <summary>
		/// A fixed query path handed to the EntityQueryPage base. Nothing on this page changes it.
		/// </summary>
		public override string QueryPath
		{
			get
			{
				return "sys:Integration/JobManagement";
			}
		}

		/// <summary>
		/// The job rows survive between postbacks only through this view-state entry, which is why
		/// JobManagementItem is marked Serializable. The getter returns null until something has
		/// been stored. StateBag.Add replaces any existing value under the same key. The getter
		/// hands back the stored list itself, so in-place edits to its items are kept without
		/// setting the property again.
		/// </summary>
		private List<JobManagementItem> CurrentJobsManagementList
		{
			get
			{
				return this.ViewState["jobsManagementViewState"] as List<JobManagementItem>;
			}
			set
			{
				this.ViewState.Add("jobsManagementViewState",value);
			}
		}

		/// <summary>
		/// First-time loading happens here, guarded by IsPostBack, rather than in NeedDataSource,
		/// which returns early on the first request. Direction and header text are set before
		/// binding. The host combo box must be filled before GetJobManagementItemListByComboValue
		/// reads its selection.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!this.IsPostBack)
			{
				SetHtmlDirection();
				SetRadGridColumnsHeaderText();
				SetControlsText();


				LoadJobsHostComboBox();
				this.CurrentJobsManagementList = GetJobManagementItemListByComboValue();
				this.JobsDefinitionRadGrid.DataSource = CurrentJobsManagementList;
				this.JobsDefinitionRadGrid.Rebind();
				// Turns the add button into a client-only button: with no URL and no postback,
				// clicking it only runs the script that opens the creation wizard.
				addButton.FindControl<Label>("addNewRecordLabel").Text = RsButtons.AddJob;
				addButton.NavigateUrl = String.Empty;
				addButton.AutoPostBack = false;
				addButton.OnClientClicked = "function(sender,args){ openNewWindow(\"../Web/UI/Jobs/CreateJobDefinitionWizard.aspx\");}";
			}
		}

		/// <summary>
		/// Handles the row action buttons. Any other command name, including the grid's own paging,
		/// sorting or edit commands, is ignored. CommandArgument holds the job definition id as a
		/// Guid string. The row found in the view-state list is used to check the job's state again
		/// on the server, using the same rules that row binding used to show the buttons, so a
		/// click on a row whose state has since changed does nothing.
		/// </summary>
		protected void JobsDefinitionRadGridItemCommand(object sender, GridCommandEventArgs e)
		{
			if (e.CommandName != "start" && e.CommandName != "stop" && e.CommandName != "enable" && e.CommandName != "disable" && e.CommandName != "delete")
			{
				return;
			}

			Guid jobDefinitionId = new Guid(e.CommandArgument.ToString());
			// The host comes from the combo box's current selection, not from the row's HostId.
			string jobHostId = this.jobsHostComboBox.SelectedValue;
			JobManagementItem currentJobManagementItem = CurrentJobsManagementList.Find(delegate(JobManagementItem job) { return job.Id == jobDefinitionId; });
			bool successfullyDone = true;
			if (e.CommandName == "start")
			{
				// Start is accepted only while the job is Ready.
				if (currentJobManagementItem.Status != JobStateData.Ready.ToString())
					return;

				successfullyDone = StartJob(jobHostId, jobDefinitionId);
			}
			else if (e.CommandName == "stop")
			{
				// Stop is accepted while the job is Running, RecyclePending or Queued. Unlike row
				// binding, this check does not look at the Enable flag.
				if (currentJobManagementItem.Status != JobStateData.Running.ToString() && currentJobManagementItem.Status != JobStateData.RecyclePending.ToString() && currentJobManagementItem.Status != JobStateData.Queued.ToString())
					return;

				successfullyDone = StopJob(jobHostId, jobDefinitionId);
			}
			else if (e.CommandName == "enable")
			{
				successfullyDone = EnableJob(jobHostId, jobDefinitionId);
				// The script key includes the job id, so in one response the script is registered
				// at most once for each job. It is registered before the rebind below, which may
				// register new checkJobStatus calls for rows still changing state.
				ScriptManager.RegisterStartupScript(this, GetType(), String.Format("clearAllOpenIntervals_{0}", jobDefinitionId),
						"clearAllOpenIntervals();", true);
			}
			else if (e.CommandName == "disable")
			{
				successfullyDone = DisableJob(jobHostId, jobDefinitionId);
				ScriptManager.RegisterStartupScript(this, GetType(), String.Format("clearAllOpenIntervals_{0}", jobDefinitionId),
						"clearAllOpenIntervals();", true);
			}
			else if (e.CommandName == "delete")
			{
				// Delete is accepted only in the Unknown, Ready or Disabled state, the same set
				// for which row binding shows the live delete button.
				if (currentJobManagementItem.Status != JobStateData.Unknown.ToString() && currentJobManagementItem.Status != JobStateData.Ready.ToString() &&
					currentJobManagementItem.Status != JobStateData.Disabled.ToString()) return;
				successfullyDone = DeleteJob(jobDefinitionId);
			}

			// The grid is rebound only on success. On failure ExceptionHandler has already shown
			// the error, and the grid keeps its rendered rows. The rebind raises NeedDataSource,
			// which reads the updated view-state list.
			if (successfullyDone)
				this.JobsDefinitionRadGrid.Rebind();
		}

		/// <summary>
		/// Replaces the stored rows with the new host's jobs and resets the grid to its first page.
		/// Without the reset, a page index taken from the previous host's longer list could point
		/// past the end of the new list.
		/// </summary>
		protected void JobsHostComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			List<JobManagementItem> currentJobsManagementList = GetJobManagementItemListByComboValue();

			this.CurrentJobsManagementList = currentJobsManagementList;
			this.JobsDefinitionRadGrid.CurrentPageIndex = 0;
			this.JobsDefinitionRadGrid.Rebind();
		}
		
		/// <summary>
		/// Checks the user's perrmissions before loadin the page
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreInit(EventArgs e)
		{
			// The check runs in PreInit, so a user who is neither administrator nor developer is
			// sent away before any control events or data loading run.
			base.OnPreInit(e);

            if (!this.CurrentUser.IsAdministrator && !this.CurrentUser.IsDeveloper)
			{
				RedirectToErrorPageWhenNoSufficientPermissions();
			}
		}

		/// <summary>
		/// Override the redirect so that a proper error page is shown
		/// </summary>
		protected override void RedirectToErrorPageWhenNoSufficientPermissions()
		{
			// The fixed message is URL-encoded into the custom error page's query string.
			// Server.Transfer runs that page within the same request instead of sending the client
			// a redirect.
			string errorPageUrl = VirtualPathUtility.ToAbsolute("~/Error/Custom_Error.aspx");
			string message = String.Format("You don't have sufficient permissions to the page.");
			Server.Transfer(errorPageUrl + "?errorMessage=" + Server.UrlEncode(message));
		}

		/// <summary>
		/// For the header row, only the edit column's text is localized. For each data row, every
		/// action has two link buttons, a live one and an inactive one, and the code below makes
		/// exactly one of each pair visible. The edit image button is shown only for rows whose
		/// command type is marked editable.
		/// </summary>
		protected void JobsDefinitionRadGridItemDataBound(object sender, GridItemEventArgs e)
		{
			if(e.Item.ItemType == GridItemType.Header)
			{
				GridHeaderItem item = (GridHeaderItem)e.Item;
				item["EditColumn"].Text = RsButtons.Edit;
			}
			else if ((e.Item is GridDataItem))
			{
				
				LinkButton enableJobLinkButton = (LinkButton)e.Item.FindControl("EnableJobLinkButton");
				LinkButton disableJobLinkButton = (LinkButton)e.Item.FindControl("DisableJobLinkButton");
				LinkButton startJobLinkButton = (LinkButton)e.Item.FindControl("StartJobLinkButton");
				LinkButton stopJobLinkButton = (LinkButton)e.Item.FindControl("StopJobLinkButton");
				LinkButton startJobDisableLinkButton = (LinkButton)e.Item.FindControl("StartJobDisableLinkButton");
				LinkButton stopJobDisableLinkButton = (LinkButton)e.Item.FindControl("StopJobDisableLinkButton");
				LinkButton deleteJobLinkButton = (LinkButton)e.Item.FindControl("DeleteJobLinkButton");
				LinkButton deleteJobDisableLinkButton = (LinkButton)e.Item.FindControl("DeleteJobDisableLinkButton");
				LinkButton jobHistoryLinkButton = (LinkButton)e.Item.FindControl("JobHistoryLinkButton");
				Image statusLoadingImage = (Image)e.Item.FindControl("StatusLoadingImage");
				SetLinkButtonsToolTip(enableJobLinkButton, disableJobLinkButton, startJobLinkButton, 
									stopJobLinkButton, startJobDisableLinkButton, stopJobDisableLinkButton,
									deleteJobLinkButton, deleteJobDisableLinkButton, jobHistoryLinkButton);
				
				JobManagementItem currentItem = (JobManagementItem)e.Item.DataItem;
				GridDataItem gridItem = e.Item as GridDataItem;

				// The first control in the edit column's cell is the image button. It is hidden
				// entirely for rows that cannot be edited.
				var editColumn = (ImageButton)((GridEditableItem)gridItem)["EditColumn"].Controls[0];
				editColumn.Visible = currentItem.Editable;

				if (currentItem.Editable)
					editColumn.OnClientClick = string.Format("return openNewWindow(\"../Web/UI/Jobs/JobDefinitionWizard.aspx?jobId={0}&refreshOpener=1\")", currentItem.Id);

				// Enable holds the definition's setting, while Status is what the host last
				// reported. When the two disagree, the status spinner is shown and client polling
				// starts. For example, a job just enabled that the host still reports as Disabled
				// gets the spinner and checkJobStatus with "Disabled".
				if (currentItem.Enable)
				{
					enableJobLinkButton.Visible = false;
					disableJobLinkButton.Visible = true;

					// Each confirmation text falls back to fixed English when the resource key is
					// missing. The text is placed inside a double-quoted script string.
					var message = Resources.RsTableNames.ResourceManager.GetString("DisableJob") != null ? Resources.RsTableNames.ResourceManager.GetString("DisableJob") : "Are you sure you want to disable job?";
					disableJobLinkButton.Attributes.Add("onclick", "javascript:return disableClick(\"" + message + "\")");

					if (currentItem.Status == JobStateData.Disabled.ToString())
					{
						statusLoadingImage.Style.Add("display", "block");
						RunClientCheckJobStatusFunction(currentItem.Id.ToString(), currentItem.Status.ToString(), currentItem.HostId, statusLoadingImage.ClientID);
					}
				}
				else
				{
					enableJobLinkButton.Visible = true;
					disableJobLinkButton.Visible = false;

					var message = Resources.RsTableNames.ResourceManager.GetString("EnableJob") != null ? Resources.RsTableNames.ResourceManager.GetString("EnableJob") : "Are you sure you want to enable job?";
					enableJobLinkButton.Attributes.Add("onclick", "javascript:return enableClick(\"" + message + "\")");

					// A disabled job still reporting any state other than Disabled or Unknown has
					// not yet been stopped by the host, so it is polled as well.
					if (currentItem.Status != JobStateData.Disabled.ToString() && currentItem.Status != JobStateData.Unknown.ToString())
					{
						statusLoadingImage.Style.Add("display", "block");
						RunClientCheckJobStatusFunction(currentItem.Id.ToString(), currentItem.Status.ToString(), currentItem.HostId, statusLoadingImage.ClientID);
					}
				}

				// Start is live only for a Ready job that is also enabled.
				if (((JobManagementItem)e.Item.DataItem).Status == JobStateData.Ready.ToString() && currentItem.Enable)
				{
					startJobLinkButton.Visible = true;
					startJobDisableLinkButton.Visible = false;

					var message = Resources.RsTableNames.ResourceManager.GetString("StartJob") != null ? Resources.RsTableNames.ResourceManager.GetString("StartJob") : "Are you sure you want to start job?";
					startJobLinkButton.Attributes.Add("onclick", "javascript:return confirm(\"" + message + "\")");
				}
				else
				{
					startJobLinkButton.Visible = false;
					startJobDisableLinkButton.Visible = true;
				}

				// A Running job can be stopped even when it is disabled. RecyclePending and Queued
				// jobs can be stopped only while enabled. For example, a disabled job that is
				// still Running shows a live stop button.
				if (currentItem.Status == JobStateData.Running.ToString() ||
						((currentItem.Status == JobStateData.RecyclePending.ToString() || currentItem.Status == JobStateData.Queued.ToString()) && currentItem.Enable))
				{
					stopJobLinkButton.Visible = true;
					stopJobDisableLinkButton.Visible = false;

					var message = Resources.RsTableNames.ResourceManager.GetString("StopJob") != null ? Resources.RsTableNames.ResourceManager.GetString("StopJob") : "Are you sure you want to stop job?";
					stopJobLinkButton.Attributes.Add("onclick", "javascript:return confirm(\"" + message + "\")");
				}
				else
				{
					stopJobLinkButton.Visible = false;
					stopJobDisableLinkButton.Visible = true;
				}

				// Delete is live only in the states that the ItemCommand check also accepts.
				if (currentItem.Status == JobStateData.Unknown.ToString() || 
						currentItem.Status == JobStateData.Ready.ToString() || currentItem.Status == JobStateData.Disabled.ToString())
				{
					deleteJobLinkButton.Visible = true;
					deleteJobDisableLinkButton.Visible = false;

					var message = Resources.RsTableNames.ResourceManager.GetString("DeleteJob") != null ? Resources.RsTableNames.ResourceManager.GetString("DeleteJob") : "Are you sure you want to delete job?";
					deleteJobLinkButton.Attributes.Add("onclick", "javascript:return confirm(\"" + message + "\")");
				}
				else
				{
					deleteJobLinkButton.Visible = false;
					deleteJobDisableLinkButton.Visible = true;
				}
			}
		}

		/// <summary>
		/// On the first request this returns without setting a data source, because OnPreRender
		/// binds the grid itself. On postbacks it reuses the view-state rows, and only queries the
		/// host again when no list is stored.
		/// </summary>
		protected void JobsDefinitionRadGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
            if (!this.IsPostBack)
                return;

			if (CurrentJobsManagementList != null)
			{
				this.JobsDefinitionRadGrid.DataSource = CurrentJobsManagementList;
			}
			else
			{
				this.JobsDefinitionRadGrid.DataSource = GetJobManagementItemListByComboValue();
			}
		}
		
		/// <summary>
		/// When rows exist, the list is reloaded from the host named by the first row rather than
		/// from the combo box, so a changed but unapplied combo selection is ignored. The grid is
		/// rebound here only when the reloaded list has rows.
		/// </summary>
		protected void RefreshGridLinkButtonClick(object sender, EventArgs e)
		{
			// Checks if the current Host has "Jobs"
			if (CurrentJobsManagementList.Count > 0)
			{
				this.CurrentJobsManagementList = GetJobManagementItemList(CurrentJobsManagementList[0].HostName, CurrentJobsManagementList[0].HostId);
			}
			else
			{
				this.CurrentJobsManagementList = GetJobManagementItemListByComboValue();
			}

			if (CurrentJobsManagementList.Count > 0)
			{
				this.JobsDefinitionRadGrid.DataSource = CurrentJobsManagementList;
				this.JobsDefinitionRadGrid.Rebind();
			}
		}

        /// <summary>
        /// This static page method runs without the page lifecycle, so OnPreInit's permission check
        /// does not apply. It creates a page instance to reach CurrentUser and the services,
        /// repeats the check, and disposes the instance afterwards. It returns the job's state
        /// name, or an empty string when the job data could not be read.
        /// </summary>
        [WebMethod]
        public static string GetJobStatus(string hostId, string jobId)
        {
            using (var source = new JobsManagement())
            {
                if (!source.CurrentUser.IsAdministrator && !source.CurrentUser.IsDeveloper)
                {
                    throw new UnauthorizedAccessException("You don't have sufficient permissions to the page.");
                }
                return source.GetStatus(hostId, jobId);
            }
        }

		/// <summary>
		/// With no item selected, both values stay null, and GetJobManagementItemList then returns
		/// an empty list without calling any service.
		/// </summary>
		private List<JobManagementItem> GetJobManagementItemListByComboValue()
		{
			string selectedHostName = null;
			string selectedHostId = null;
	
			if (this.jobsHostComboBox.SelectedIndex != -1)
			{
				selectedHostName = jobsHostComboBox.SelectedItem.Text;
				selectedHostId = jobsHostComboBox.SelectedValue;
			}

			return GetJobManagementItemList(selectedHostName, selectedHostId);
		}

		/// <summary>
		/// Returns every configured jobs host. These fill the combo box.
		/// </summary>
		private List<JobHostConfiguration> GetJobsHost()
		{
			IJobHostAdministrationService source = GetService<IJobHostAdministrationService>();
			IEnumerable<JobHostConfiguration> result = source.GetJobHosts();

			return result.ToList();
		}


		/// <summary>
		/// With a null or empty host name the service is not called, and an empty list is returned.
		/// </summary>
		private List<Sequence.Jobs.JobDefinition> GetJobsDefinitions(string jobHostName)
		{
			List<Jobs.JobDefinition> jobsDefinitionList = new List<Sequence.Jobs.JobDefinition>();

			if (!String.IsNullOrEmpty(jobHostName))
			{
				IDesigntimeJobHostManagementService source = GetService<IDesigntimeJobHostManagementService>();
				jobsDefinitionList = source.GetJobDefinitions(jobHostName).ToList();
			}

			return jobsDefinitionList;
		}

        /// <summary>
        /// Reads one definition by id through the design-time service, without needing a host
        /// client.
        /// </summary>
        private Jobs.JobDefinition GetJobDefinition(Guid jobId)
        {
            Jobs.JobDefinition jobDefinition = null;

            IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();

            jobDefinition = jobsHostService.GetJobDefinition(jobId);

            return jobDefinition;
        }

		/// <summary>
		/// Each call opens its own management client for the host. The job is read again with
		/// GetJob after starting, and the row is updated from that result. Passing no definition
		/// keeps the row's Enable flag unchanged. Any failure aborts the client if it exists,
		/// reports the error and returns false, so the caller skips the rebind.
		/// </summary>
		private bool StartJob(string jobHostId, Guid jobDefinitionId)
		{
			JobManagementServiceClient jobMangement = null;
			try
			{
				IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();
				jobMangement = jobsHostService.CreateJobManagementService(jobHostId);
				JobData jobData = jobMangement.StartJob(jobDefinitionId);
				jobData = jobMangement.GetJob(jobDefinitionId);
                jobMangement.Close();
                UpdateViewStateList(jobData, null); 
			}
			catch(Exception ex)
			{
				if (jobMangement != null)
				{
					jobMangement.Abort();
				}
				ExceptionHandler(ex);
				return false;
			}

			return true;
		}

		private bool StopJob(string jobHostId, Guid jobDefinitionId)
		{
			JobManagementServiceClient jobMangement = null;
			try
			{
				IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();
				jobMangement = jobsHostService.CreateJobManagementService(jobHostId);
				JobData jobData = jobMangement.StopJob(jobDefinitionId);
				// Waits two seconds before reading the job back, so the row reflects the state the
				// host reports after that delay rather than right after the request.
				System.Threading.Thread.Sleep(2000);
				jobData = jobMangement.GetJob(jobDefinitionId);
				jobMangement.Close();
				UpdateViewStateList(jobData, null);
			}
			catch (Exception ex)
			{
				if (jobMangement != null)
				{
					jobMangement.Abort();
				}
				ExceptionHandler(ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Enabling goes through the design-time service rather than the host client. After a
		/// two-second wait, the runtime data and the definition are both read, so the row's Status
		/// and its Enable flag are updated together. If GetJobData fails it returns null, and then
		/// only the Enable flag is updated from the definition.
		/// </summary>
		private bool EnableJob(string jobHostId, Guid jobDefinitionId)
		{
			try
			{
				IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();
				jobsHostService.EnableJob(jobDefinitionId);
                System.Threading.Thread.Sleep(2000);
			    var jobData = GetJobData(jobHostId, jobDefinitionId);
                var jobDefinition = GetJobDefinition(jobDefinitionId);

                UpdateViewStateList(jobData, jobDefinition);
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Mirrors EnableJob: the definition is disabled, and after two seconds the row's state and
		/// Enable flag are refreshed from the host and the definition.
		/// </summary>
		private bool DisableJob(string jobHostId, Guid jobDefinitionId)
		{

			try
			{
				IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();
				jobsHostService.DisableJob(jobDefinitionId);
                System.Threading.Thread.Sleep(2000);
			    var jobData = GetJobData(jobHostId, jobDefinitionId);
                Jobs.JobDefinition jobDefinition = GetJobDefinition(jobDefinitionId);

                UpdateViewStateList(jobData, jobDefinition);
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// A deleted job has no row left to patch, so the whole list is rebuilt from the combo box
		/// selection after a two-second wait.
		/// </summary>
		private bool DeleteJob(Guid jobDefinitionId)
		{
			try
			{
				IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();
				jobsHostService.DeleteJobDefinition(jobDefinitionId);
				System.Threading.Thread.Sleep(2000);
				this.CurrentJobsManagementList = GetJobManagementItemListByComboValue(); // Because the job does not exist
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// One grid row. It must stay Serializable to be kept in view state. Status and
		/// LastRunResult hold enum names as strings, and the rest of the page compares them against
		/// JobStateData values converted with ToString.
		/// </summary>
		[Serializable]
		private class JobManagementItem
		{
			public string Status { get; set; }
			public string HostName { get; set; }
			public string HostId { get; set; }
			public string Name { get; set; }
			public bool Enable { get; set; }
			public Guid Id { get; set; }
			public DateTime? LastRunTime { get; set; }
			public DateTime? NextRunTime { get; set; }
			public string LastRunResult { get; set; }
            public string Type { get; set; }
            public bool Editable { get; set; }
		}

		/// <summary>
		/// Definitions are fetched by host name, while runtime data is fetched by host id, and
		/// every row takes its HostId from the parameter. Type is the DisplayName of the command's
		/// runtime type, or empty when that attribute is absent. Editable is true only when
		/// CommandMetadataAttribute is present and says so. The result is sorted by Name and is
		/// empty when the host name is missing or the host has no definitions.
		/// </summary>
		private List<JobManagementItem> GetJobManagementItemList(string jobHostName, string jobHostId)
		{
			List<JobManagementItem> jobsManagementItemList = new List<JobManagementItem>();

			if (!String.IsNullOrEmpty(jobHostName))
			{
				List<SelleZo.Sequence.Jobs.JobDefinition> jobsDefinitionList = GetJobsDefinitions(jobHostName);

				if (jobsDefinitionList.Count > 0)
				{
					jobsManagementItemList = jobsDefinitionList.Select(item => new JobManagementItem
					{
						HostName = item.HostName,
						HostId = jobHostId,
						Name = item.Name,
						Enable = item.Enabled,
						Id = item.Id,
					    Type = item.Command.GetType().GetCustomAttributes(typeof (DisplayNameAttribute), false).FirstOrDefault() is DisplayNameAttribute dnAttribute ? dnAttribute.DisplayName : string.Empty,
					    Editable = item.Command.GetType().GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault() is CommandMetadataAttribute commandMetadata && commandMetadata.Editable
                    }).ToList();

					List<SelleZo.Sequence.Jobs.Management.JobData> jobsDataList = GetJobsData(jobHostId);

					SetJobManagementItemProperties(jobsManagementItemList, jobsDataList);
				}
			}

			return jobsManagementItemList.OrderBy(item => item.Name).ToList();
		}

		/// <summary>
		/// The client is created before the try block, so a failure while creating it reaches the
		/// caller. A failure in GetJobs is reported, and an empty list is returned, which leaves
		/// every row in the Unknown state.
		/// </summary>
		private List<JobData> GetJobsData(string hostId)
		{
			JobManagementServiceClient jobMangement = null;
			List<Jobs.Management.JobData> jobsDataList = new List<Sequence.Jobs.Management.JobData>();
			IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();
			jobMangement = jobsHostService.CreateJobManagementService(hostId);
			try
			{
				jobsDataList = jobMangement.GetJobs().ToList();
				jobMangement.Close();
			}
			catch (Exception ex)
			{
				if (jobMangement != null)
				{
					jobMangement.Abort();
				}
				ExceptionHandler(ex);
			}

			return jobsDataList;
		}

        /// <summary>
        /// Returns null after reporting the error when the host cannot be read. Callers treat null
        /// as "no runtime data".
        /// </summary>
        private JobData GetJobData(string hostId, Guid jobId)
        {
            JobManagementServiceClient jobMangement = null;

            IDesigntimeJobHostManagementService jobsHostService = GetService<IDesigntimeJobHostManagementService>();
            jobMangement = jobsHostService.CreateJobManagementService(hostId);

            JobData jobData = null;

            try
            {
                jobData = jobMangement.GetJob(jobId);
                jobMangement.Close();
            }
            catch (Exception ex)
            {
                if (jobMangement != null)
                {
                    jobMangement.Abort();
                }
                ExceptionHandler(ex);
            }

            return jobData;
        }

		/// <summary>
		/// Rows are matched to runtime data by job id. A definition the host does not report gets
		/// Status Unknown, no run times and LastRunResult Unknown. For example, with three
		/// definitions and runtime data for two of them, the third row shows Unknown.
		/// </summary>
		private void SetJobManagementItemProperties(List<JobManagementItem> jobManagementItemList, List<JobData> jobsDataList)
		{
			if (jobManagementItemList.Count > 0)
			{
				foreach(JobManagementItem curJobManagementItem in jobManagementItemList)
				{
					JobData jobData = jobsDataList.Find(delegate(JobData item) { return item.Id == curJobManagementItem.Id; });
					curJobManagementItem.Status = jobData != null ? jobData.State.ToString() : JobStateData.Unknown.ToString();
					curJobManagementItem.LastRunTime = jobData != null ? jobData.LastRunTime : (DateTime?)null;
					curJobManagementItem.NextRunTime = jobData != null ? jobData.NextRunTime : (DateTime?)null;
					curJobManagementItem.LastRunResult = jobData != null ? jobData.LastRunResult.ToString() : JobResultData.Unknown.ToString();
				}
			}
		}

		/// <summary>
		/// Item text is the host's ServiceName and the value is its id as a string, which later
		/// becomes the jobHostId passed to the management service. The items are cleared first so
		/// that loading again does not duplicate them.
		/// </summary>
		private void LoadJobsHostComboBox()
		{
			List<JobHostConfiguration> jobsHostList = GetJobsHost();

			this.jobsHostComboBox.Items.Clear();

			if(jobsHostList != null)
			{
				foreach(JobHostConfiguration jobHost in jobsHostList)
				{
					jobsHostComboBox.Items.Add(new RadComboBoxItem(jobHost.ServiceName, jobHost.Id.ToString()));
				}
			}
		}

		/// <summary>
		/// Patches one stored row in place. The Enable flag changes only when a definition with the
		/// same id is supplied. When there is no runtime data, only the Enable flag is updated from
		/// the definition. Nothing happens when no list is stored or the job id is not in it.
		/// </summary>
		private void UpdateViewStateList(JobData jobData, Jobs.JobDefinition jobDefinition)
		{
			if (CurrentJobsManagementList != null)
			{
				if (jobData != null)
				{
					int index = CurrentJobsManagementList.FindIndex(delegate (JobManagementItem job) { return job.Id == jobData.Id; });

					if (index != -1)
					{
						CurrentJobsManagementList[index].Status = jobData.State.ToString();
						CurrentJobsManagementList[index].LastRunTime = jobData.LastRunTime;
						CurrentJobsManagementList[index].NextRunTime = jobData.NextRunTime;
						CurrentJobsManagementList[index].LastRunResult = jobData.LastRunResult.ToString();
						CurrentJobsManagementList[index].Enable = (jobDefinition != null && jobDefinition.Id == jobData.Id) ? jobDefinition.Enabled : CurrentJobsManagementList[index].Enable;
					}
				}
				else
				{
                    UpdateViewStateListEnableByJobDefenition(jobDefinition);
				}
			}
		}

		/// <summary>
		/// Does nothing when either the list or the definition is null, or when the id has no row.
		/// </summary>
		private void UpdateViewStateListEnableByJobDefenition(Jobs.JobDefinition jobDefinition)
		{
            if (CurrentJobsManagementList != null && jobDefinition != null)
            {
                int index = CurrentJobsManagementList.FindIndex(delegate (JobManagementItem job) { return job.Id == jobDefinition.Id; });

                if (index != -1)
                {
                    CurrentJobsManagementList[index].Enable = jobDefinition.Enabled;
                }
            }
		}

		/// <summary>
		/// Traces the error when design-time error tracing is on, then shows it through IUIService
		/// if one is available. It never rethrows, so every caller carries on and returns its own
		/// failure value.
		/// </summary>
		private void ExceptionHandler(Exception ex)
		{
			if (DiagnosticUtility.Designtime.ShouldTraceError)
			{
				DiagnosticUtility.Designtime.TraceErrorData(ex);
			}
			var uiService = GetService<IUIService>();
			if (uiService != null)
			{
				uiService.ShowError(ex);
			}
		}

        /// <summary>
        /// jobId must be a Guid string, or the Guid constructor throws. A job whose data cannot be
        /// read gives an empty status.
        /// </summary>
        private string GetStatus(string hostId, string jobId)
        {
            string status = string.Empty;

            var currentJobData = this.GetJobData(hostId, new Guid(jobId));

            if (currentJobData != null)
            {
                status = currentJobData.State.ToString();
            }

            return status;
        }


		/// <summary>
		/// Emits one checkJobStatus call per job, keyed by job id, passing the job id, the current
		/// status, the host id and the spinner's client id. The enum name RecyclePending is
		/// rewritten as "Recycle Pending" before it is passed to the client.
		/// </summary>
		private void RunClientCheckJobStatusFunction(string jobId, string status, string jobHostId, string statusLoadingImgId)
		{
			string js = string.Format("checkJobStatus('{0}', '{1}', '{2}', '{3}');", jobId,
																						status.ToString().Replace("RecyclePending", "Recycle Pending"),
																						jobHostId, statusLoadingImgId);
			ScriptManager.RegisterStartupScript(this, GetType(), String.Format("checkJobStatus_{0}",jobId), js, true);
		}

		/// <summary>
		/// The user's Ltr preference picks "ltr" or "rtl". The result is applied to the container's
		/// CSS class, the grid table, the filter menu and the body, and is appended to the refresh
		/// button's existing classes.
		/// </summary>
		private void SetHtmlDirection()
		{
			string htmlDirection = this.CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
			this.MainContainer.Attributes.Add("class", String.Format("administration-grid-main-{0}", htmlDirection));
			this.JobsDefinitionRadGrid.MasterTableView.Attributes.Add("dir", htmlDirection);
			this.JobsDefinitionRadGrid.FilterMenu.Attributes.Add("dir", htmlDirection);
			this.body.Attributes.Add("dir", htmlDirection);

		    this.RefreshGridLinkButton.CssClass = String.Format("{0} refreshBtn-{1}", this.RefreshGridLinkButton.CssClass, htmlDirection);
		}

		/// <summary>
		/// Each column header takes its resource text, falling back to fixed English when the key
		/// is missing. The column names must match the grid's column unique names.
		/// </summary>
		private void SetRadGridColumnsHeaderText()
		{
			if (this.JobsDefinitionRadGrid.MasterTableView != null)
			{
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("Name").HeaderText = RsFieldLabels.ResourceManager.GetString("JobName") != null ? RsFieldLabels.ResourceManager.GetString("JobName") : "Name";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("Type").HeaderText = RsFieldLabels.ResourceManager.GetString("Type") != null ? RsFieldLabels.ResourceManager.GetString("Type") : "Type";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("Status").HeaderText = RsFieldLabels.ResourceManager.GetString("JobStatus") != null ? RsFieldLabels.ResourceManager.GetString("JobStatus") : "Status";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("LastRunResult").HeaderText = RsFieldLabels.ResourceManager.GetString("LastRunResult") != null ? RsFieldLabels.ResourceManager.GetString("LastRunResult") : "Last Run Result";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("LastRunTime").HeaderText = RsFieldLabels.ResourceManager.GetString("LastRunTime") != null ? RsFieldLabels.ResourceManager.GetString("LastRunTime") : "Last Run Time";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("NextRunTime").HeaderText = RsFieldLabels.ResourceManager.GetString("NextRunTime") != null ? RsFieldLabels.ResourceManager.GetString("NextRunTime") : "Next Run Time";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("StartStop").HeaderText = RsFieldLabels.ResourceManager.GetString("StartStop") != null ? RsFieldLabels.ResourceManager.GetString("StartStop") : "Start / Stop";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("EnableDisable").HeaderText = RsFieldLabels.ResourceManager.GetString("EnableDisable") != null ? RsFieldLabels.ResourceManager.GetString("EnableDisable") : "Enable / Disable";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("Delete").HeaderText = RsFieldLabels.ResourceManager.GetString("Delete") != null ? RsFieldLabels.ResourceManager.GetString("Delete") : "Delete";
				this.JobsDefinitionRadGrid.MasterTableView.GetColumn("History").HeaderText = RsFieldLabels.ResourceManager.GetString("History") != null ? RsFieldLabels.ResourceManager.GetString("History") : "History";
			}
		}

		/// <summary>
		/// Uses the same resource-or-English fallback for the host label, the empty-grid text and
		/// the refresh tooltip.
		/// </summary>
		private void SetControlsText()
		{
			this.JobsHostLabel.Text = RsTableNames.ResourceManager.GetString("JobsHost") != null ? RsTableNames.ResourceManager.GetString("JobsHost") : "Jobs Host";
			this.JobsDefinitionRadGrid.MasterTableView.NoMasterRecordsText = RsTableNames.ResourceManager.GetString("JobsManagementNoMasterRecordsText") != null ? RsTableNames.ResourceManager.GetString("JobsManagementNoMasterRecordsText") : "There are no jobs in this host selection.";
			this.RefreshGridLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("JobsManagementRefreshGrid") != null ? RsTableNames.ResourceManager.GetString("JobsManagementRefreshGrid") : "Refresh Grid";
		}

		/// <summary>
		/// Each live button and its inactive partner share the same tooltip text, so the hover text
		/// is the same whichever one is visible.
		/// </summary>
		private void SetLinkButtonsToolTip(LinkButton EnableJobLinkButton, LinkButton DisableJobLinkButton, LinkButton StartJobLinkButton,
																			LinkButton StopJobLinkButton, LinkButton StartJobDisableLinkButton, LinkButton StopJobDisableLinkButton,
																			LinkButton DeleteLinkButton, LinkButton DeleteJobDisableLinkButton, LinkButton JobHistoryLinkButton) 
		{
			StartJobDisableLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("StartJobToolTip") != null ? RsTableNames.ResourceManager.GetString("StartJobToolTip") : "Start Job";
			StartJobLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("StartJobToolTip") != null ? RsTableNames.ResourceManager.GetString("StartJobToolTip") : "Start Job";
			StopJobLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("StopJobToolTip") != null ? RsTableNames.ResourceManager.GetString("StopJobToolTip") : "Stop Job";
			StopJobDisableLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("StopJobToolTip") != null ? RsTableNames.ResourceManager.GetString("StopJobToolTip") : "Stop Job";
			EnableJobLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("EnableJobToolTip") != null ? RsTableNames.ResourceManager.GetString("EnableJobToolTip") : "Enable Job";
			DisableJobLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("DisableJobToolTip") != null ? RsTableNames.ResourceManager.GetString("DisableJobToolTip") : "Disable Job";
			DeleteLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("DeleteJobToolTip") != null ? RsTableNames.ResourceManager.GetString("DeleteJobToolTip") : "Delete Job";
			DeleteJobDisableLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("DeleteJobToolTip") != null ? RsTableNames.ResourceManager.GetString("DeleteJobToolTip") : "Delete Job";
			JobHistoryLinkButton.ToolTip = RsTableNames.ResourceManager.GetString("JobHistoryToolTip") != null ? RsTableNames.ResourceManager.GetString("JobHistoryToolTip") : "Job History";
		}
	}
}
