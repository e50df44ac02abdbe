/*
 * Runs an administration page that lists the job definitions of the selected jobs host in a grid,
 * together with each job's run-time state, and lets an admin or developer start, stop, enable,
 * disable or delete them. On the first request the page fills the host combo box and builds a list
 * of JobManagementItem rows. It does this by joining the definitions from the design-time service
 * with the JobData that the host's job management client reports, matched by Id. The list is kept
 * in view state, and the grid's NeedDataSource handler reads it back on every rebind. Each row
 * command calls a service, then patches or reloads that cached list before rebinding, and failures
 * are traced and shown through ExceptionHandler instead of being thrown. A static JSON web method
 * lets client script poll the status of a single job.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Management;
using SelleZo.Sequence.Jobs.Management.Proxy;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Diagnostics;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using System.Web.Services;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Web.Script.Services;
using EntityQueryPage = SelleZo.Sequence.Design.Web.UI.Tables.EntityQueryPage;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    /// <summary>
    /// Represents a page that displays the Job Management grid entities in a paged manner.
    /// </summary>
    public class JobsManagement : EntityQueryPage
    {
        /// <summary>
        /// Command names that JobsDefinitionRadGridItemCommand compares with
        /// GridCommandEventArgs.CommandName. Any other name makes the handler return without a
        /// service call or rebind, so these strings must equal the command names the grid's row
        /// buttons send.
        /// </summary>
        private const string Start = "start";
        private const string Stop = "stop";
        private const string Enable = "enable";
        private const string Disable = "disable";
        private const string Delete = "delete";
        /// <summary>
        /// ID of the Label inside addButton whose text OnPreRender sets to the localized add-job
        /// caption, found through FindControl&lt;Label&gt;.
        /// </summary>
        private const string AddNewRecordLabelText = "addNewRecordLabel";
        /// <summary>
        /// View state key under which CurrentJobsManagementList keeps the grid rows between
        /// postbacks.
        /// </summary>
        private const string jobsManagementViewStateName = "jobsManagementViewState";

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
        /// Gets the query path.
        /// </summary>
        /// <value>The query path.</value>
        public override string QueryPath
        {
            // Query path returned to the EntityQueryPage base through the QueryPath override.
            get { return @"sys:System/JobManagement"; }
        }

        /// <summary>
        /// Indicate the current jobs management list.
        /// </summary>
        [Serializable]
        private class JobManagementItem
        {
            /// <summary>
            /// One grid row. HostName, Name, Enable, Id, Type and Editable come from the
            /// design-time job definition, while Status, Active, LastRunTime, NextRunTime and
            /// LastRunResult come from the host's JobData. The class is marked Serializable because
            /// whole lists of it are stored in view state.
            /// </summary>
            public string Status { get; set; }
            public string HostName { get; set; }
            public string HostId { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Active holds the host's JobData.IsActive, while Enable holds the definition's
            /// Enabled flag. UpdateViewStateList updates the two from different sources.
            /// </summary>
            public bool Active { get; set; }
            public bool Enable { get; set; }
            /// <summary>
            /// Key used to join a definition with its JobData, and to find a row again when a
            /// command arrives with this Guid as its CommandArgument.
            /// </summary>
            public Guid Id { get; set; }
            public DateTime? LastRunTime { get; set; }
            public DateTime? NextRunTime { get; set; }
            public string LastRunResult { get; set; }
            /// <summary>
            /// Status and LastRunResult hold enum names as strings, for example "Ready" or
            /// "Unknown", and the command handler compares them with JobStateData values converted
            /// by ToString.
            /// </summary>
            public string Type { get; set; }
            public bool Editable { get; set; }
        }

        /// <summary>
        /// Gets or sets the current jobs management list.
        /// </summary>
        /// <value>
        /// The current jobs management list.
        /// </value>
        private List<JobManagementItem> CurrentJobsManagementList
        {
            // Returns null when nothing is stored yet or when the stored value is not a
            // List<JobManagementItem>, so callers test for null first. The list object itself is
            // returned, so changing its items, as UpdateViewStateList does, changes the list that
            // view state saves at the end of the request.
            get { return ViewState[jobsManagementViewStateName] as List<JobManagementItem>; }
            set { ViewState[jobsManagementViewStateName] = value; }
        }

        /// <summary>
        /// Represents the status information regarding the given job.
        /// </summary>
        public class JobDataStatus
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="JobDataStatus"/> class.
            /// </summary>
            /// <param name="status">The status.</param>
            /// <param name="active">if set to <c>true</c> [active].</param>
            /// <param name="activeClass">The active class.</param>
            public JobDataStatus(string status, string active, string activeClass)
            {
                // Built only by GetJobStatus and sent to client script as JSON. Status and Active
                // hold localized text, while ActiveClass is always the fixed token "yes" or "no"
                // whatever the user's language.
                Status = status;
                Active = active;
                ActiveClass = activeClass;
            }

            /// <summary>
            /// Gets the status.
            /// </summary>
            /// <value>The status.</value>
            public string Status { get; }

            /// <summary>
            /// Gets the active.
            /// </summary>
            /// <value>The active.</value>
            public string Active { get; }

            /// <summary>
            /// Gets the active class.
            /// </summary>
            /// <value>The active class.</value>
            public string ActiveClass { get; }
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Setup runs on the first request only. Postbacks keep the combo items, grid state and
            // CurrentJobsManagementList that this request stored.
            if (!IsPostBack)
            {
                SetHtmlDirection();
                SetRadGridColumnsHeaderText();
                SetControlsText();
                // The combo must be filled before the next line, because
                // GetJobManagementItemListByComboValue reads its selection. When no host is
                // selected the index is -1, and the list comes back empty.
                LoadJobsHostComboBox();
                CurrentJobsManagementList = GetJobManagementItemListByComboValue();
                // The list is stored before the rebind, so NeedDataSource finds it in view state
                // and does not call the services a second time.
                JobsDefinitionRadGrid.Rebind();
            }
        }

        /// <summary>
        /// Handles the PreRender event of the Page control.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The add button is set up on the first request only. With AutoPostBack off and
            // NavigateUrl empty, a click runs client-side openNewWindow for the job-definition
            // wizard and causes no postback.
            if (!IsPostBack)
            {
                addButton.FindControl<Label>(AddNewRecordLabelText).Text = DesignRs.AddJob;
                addButton.NavigateUrl = string.Empty;
                addButton.AutoPostBack = false;
                addButton.OnClientClicked = "function(sender,args){ openNewWindow(\"Web/UI/Jobs/CreateJobDefinitionWizard.aspx\");}";
            }
            // Runs on every request, postbacks included. The fixed include keys keep each script
            // from being registered twice.
            SetScripts();
        }

        /// <summary>
        /// Handles the ItemCommand event of the JobsDefinitionRadGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Rad.Web.UI.GridCommandEventArgs"/> instance containing the event data.</param>
        protected void JobsDefinitionRadGridItemCommand(object sender, GridCommandEventArgs e)
        {
            // Only the five action names are handled. Any other command name leaves the handler
            // with no rebind.
            if (e.CommandName != Start && e.CommandName != Stop &&
                e.CommandName != Enable && e.CommandName != Disable &&
                e.CommandName != Delete)
            {
                return;
            }
            // CommandArgument must be the row's job definition Id as Guid text, since the Guid
            // constructor throws FormatException for anything else.
            var jobDefinitionId = new Guid(e.CommandArgument.ToString());
            // Start, stop and the re-reads after enable or disable all go to whichever host is
            // selected in the combo when the postback arrives.
            var jobsHostId = jobsHostComboBox.SelectedValue;
            // The Status checked below comes from the cached row as it was last loaded or patched.
            // It is not a fresh read from the host.
            var jobManagementItem = CurrentJobsManagementList.Find((job => job.Id == jobDefinitionId));
            // Each action helper returns false after reporting an error through ExceptionHandler,
            // so a failed action skips the rebind and the grid keeps its current rows.
            var isRefreshGridRequired = true;
            if (e.CommandName == Start)
            {
                // A job can only be started when its cached state is Ready. For example, a row
                // cached as "Running" returns here with no service call and no rebind.
                if (jobManagementItem.Status != JobStateData.Ready.ToString())
                {
                    return;
                }
                isRefreshGridRequired = StartJob(jobsHostId, jobDefinitionId);
            }
            else if (e.CommandName == Stop)
            {
                // Stop is sent only when the cached state is Running, Queued or RecyclePending.
                // Any other state returns without a service call.
                if (jobManagementItem.Status != JobStateData.Running.ToString() &&
                    jobManagementItem.Status != JobStateData.Queued.ToString() &&
                    jobManagementItem.Status != JobStateData.RecyclePending.ToString())
                {
                    return;
                }
                isRefreshGridRequired = StopJob(jobsHostId, jobDefinitionId);
            }
            else if (e.CommandName == Enable)
            {
                isRefreshGridRequired = EnableJob(jobsHostId, jobDefinitionId);
                // After an enable, registers a startup call to clearAllOpenIntervals. The key
                // contains the job Id, so registering it twice for the same job in one response
                // adds it only once.
                ScriptManager.RegisterStartupScript(this, GetType(), $"clearAllOpenIntervals_{jobDefinitionId}", "clearAllOpenIntervals();", true);
            }
            else if (e.CommandName == Disable)
            {
                isRefreshGridRequired = DisableJob(jobsHostId, jobDefinitionId);
                // Same startup call as after an enable, under the same per-job key.
                ScriptManager.RegisterStartupScript(this, GetType(), $"clearAllOpenIntervals_{jobDefinitionId}", "clearAllOpenIntervals();", true);
            }
            else if (e.CommandName == Delete)
            {
                // A job can only be deleted in the Unknown, Ready or Disabled state. A running or
                // queued job must be stopped first.
                if (jobManagementItem.Status != JobStateData.Unknown.ToString() &&
                    jobManagementItem.Status != JobStateData.Ready.ToString() &&
                    jobManagementItem.Status != JobStateData.Disabled.ToString())
                {
                    return;
                }
                isRefreshGridRequired = DeleteJob(jobDefinitionId);
            }
            if (isRefreshGridRequired)
            {
                // Rebind raises NeedDataSource, which now reads the patched or reloaded
                // CurrentJobsManagementList.
                JobsDefinitionRadGrid.Rebind();
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the JobsHostComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Rad.Web.UI.RadComboBoxSelectedIndexChangedEventArgs"/> instance containing the event data.</param>
        protected void JobsHostComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // A new host means a new set of rows. The list is rebuilt and stored before the
            // rebind, and the page index is reset to 0 so the grid does not stay on a page number
            // the new list may not reach.
            var jobManagementItemList = GetJobManagementItemListByComboValue();
            CurrentJobsManagementList = jobManagementItemList;
            JobsDefinitionRadGrid.CurrentPageIndex = 0;
            JobsDefinitionRadGrid.Rebind();
        }

        /// <summary>
        /// Indicates whether the current instance of the page is accessible using the current user.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the current instance of the page is accessible using the current user; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsAccessAllowed()
        {
            // Both the base page's check and the admin or developer role must pass.
            return base.IsAccessAllowed() && IsAdminOrDeveloper();
        }

        /// <summary>
        /// Gets the permission violation message.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> containing the message to display 
        /// when the user doesn't have sufficient permissions to the page.
        /// </returns>
        protected override string GetPermissionViolationMessage()
        {
            // GetJobStatus uses the same message when it rejects a caller.
            return "You don't have sufficient permissions to the page.";
        }

        /// <summary>
        /// Handles the NeedDataSource event of the JobsDefinitionRadGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Rad.Web.UI.GridNeedDataSourceEventArgs"/> instance containing the event data.</param>
        protected void JobsDefinitionRadGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The cached list is preferred. The fallback fetch binds this one time and is not
            // stored in view state.
            if (CurrentJobsManagementList != null)
            {
                JobsDefinitionRadGrid.DataSource = CurrentJobsManagementList;
            }
            else
            {
                JobsDefinitionRadGrid.DataSource = GetJobManagementItemListByComboValue();
            }
        }

        /// <summary>
        /// Handles the Click event of the RefreshGridLinkButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void RefreshGridLinkButtonClick(object sender, EventArgs e)
        {
            string jobHostName = null;
            string jobHostId = null;
            // SelectedIndex -1 means no host is selected, so both values stay null and the reload
            // yields an empty list.
            if (jobsHostComboBox.SelectedIndex != -1)
            {
                jobHostName = jobsHostComboBox.SelectedItem.Text;
                jobHostId = jobsHostComboBox.SelectedValue;
            }
            // Both branches rebuild the rows for the currently selected host, reading the
            // definitions and the job data again.
            if (CurrentJobsManagementList != null && CurrentJobsManagementList.Count > 0)
            {
                CurrentJobsManagementList = GetJobManagementItemList(jobHostName, jobHostId);
            }
            else
            {
                CurrentJobsManagementList = GetJobManagementItemListByComboValue();
            }
            // The grid is rebound only when the reloaded list has rows. With an empty result the
            // rebind is skipped.
            if (CurrentJobsManagementList.Count > 0)
            {
                JobsDefinitionRadGrid.Rebind();
            }
        }

        /// <summary>
        /// Gets the job status (used by ajax calls).
        /// </summary>
        /// <param name="hostId">The host identifier.</param>
        /// <param name="jobId">The job identifier.</param>
        /// <returns></returns>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public static JobDataStatus GetJobStatus(string hostId, string jobId)
        {
            // A static page method for client-side polling. It creates a bare JobsManagement
            // instance only to reach its services and helpers, and disposes it at the end of the
            // using block. No page lifecycle events run on that instance.
            using (var page = new JobsManagement())
            {
                // The page's own check also needs the table permission that only PreInit sets,
                // so the method checks the admin/developer role that the page asks for.
                if (!page.IsAdminOrDeveloper())
                {
                    throw new UnauthorizedAccessException(page.GetPermissionViolationMessage());
                }
                // jobId must be Guid text, or the Guid constructor throws FormatException.
                // GetJobData reports host errors through ExceptionHandler and returns null instead
                // of throwing.
                var jobData = page.GetJobData(hostId, new Guid(jobId));
                // The status text is looked up in the resources by the enum name. For example,
                // State Running becomes DesignRs.ResourceManager.GetString("Running").
                return new JobDataStatus(
                    DesignRs.ResourceManager.GetString(jobData.State.ToString()),
                    jobData.IsActive ? DesignRs.Yes : DesignRs.No,
                    jobData.IsActive ? "yes" : "no");
            }
        }

        /// <summary>
        /// Gets the current job management list from combo.
        /// </summary>
        /// <returns></returns>
        private List<JobManagementItem> GetJobManagementItemListByComboValue()
        {
            // The selected item's text is used as the host name for reading definitions. Its
            // value, the host Id, is used to create the job management client.
            string jobHostName = null;
            string jobHostId = null;
            if (jobsHostComboBox.SelectedIndex != -1)
            {
                jobHostName = jobsHostComboBox.SelectedItem.Text;
                jobHostId = jobsHostComboBox.SelectedValue;
            }
            return GetJobManagementItemList(jobHostName, jobHostId);
        }

        /// <summary>
        /// Gets the jobs host.
        /// </summary>
        /// <returns></returns>
        private List<JobHostConfiguration> GetJobsHost()
        {
            // Lists all hosts the administration service reports, in the order returned.
            // LoadJobsHostComboBox turns them into combo items.
            return GetService<IJobHostAdministrationService>().GetJobHosts().ToList();
        }

        /// <summary>
        /// Gets the jobs definitions.
        /// </summary>
        /// <param name="jobHostName">Job host name.</param>
        /// <returns></returns>
        private List<JobDefinition> GetJobsDefinitions(string jobHostName)
        {
            var jobDefinitionList = new List<JobDefinition>();

            // Without a host name no service call is made and an empty list is returned.
            if (!string.IsNullOrEmpty(jobHostName))
            {
                jobDefinitionList = GetService<IDesigntimeJobHostManagementService>().
                    GetJobDefinitions(jobHostName).ToList();
            }
            return jobDefinitionList;
        }

        /// <summary>
        /// Gets the job definition.
        /// </summary>
        /// <param name="jobId">Job id.</param>
        /// <returns></returns>
        private JobDefinition GetJobDefinition(Guid jobId)
        {
            JobDefinition jobDefinition = null;

            // Service exceptions are not caught here. EnableJob and DisableJob catch them around
            // this call.
            jobDefinition = GetService<IDesigntimeJobHostManagementService>().
                GetJobDefinition(jobId);

            return jobDefinition;
        }

        /// <summary>
        /// Starts the job.
        /// </summary>
        /// <param name="jobHostId">The job host id.</param>
        /// <param name="jobDefinitionId">The job definition id.</param>
        /// <returns></returns>
        private bool StartJob(string jobHostId, Guid jobDefinitionId)
        {
            // Starts as null so the catch block can tell whether a client was created before the
            // failure and needs aborting.
            var jobClient = default(JobManagementServiceClient);
            try
            {
                jobClient = GetService<IDesigntimeJobHostManagementService>().
                    CreateJobManagementService(jobHostId);
                // The JobData returned by StartJob is replaced by a GetJob read on the same
                // client, so the cached row shows the state the host reports after the start.
                JobData jobData = jobClient.StartJob(jobDefinitionId);
                jobData = jobClient.GetJob(jobDefinitionId);
                // The client is closed only after both calls succeed. On any exception the catch
                // block aborts it instead.
                jobClient.Close();
                // Passing a null definition makes UpdateViewStateList update only the run-time
                // fields and keep the row's Enable flag.
                UpdateViewStateList(jobData, null);
            }
            catch (Exception ex)
            {
                if (jobClient != null)
                {
                    jobClient.Abort();
                }
                ExceptionHandler(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops the job.
        /// </summary>
        /// <param name="jobHostId">The job host id.</param>
        /// <param name="jobDefinitionId">The job definition id.</param>
        /// <returns></returns>
        private bool StopJob(string jobHostId, Guid jobDefinitionId)
        {
            // Same client handling as StartJob: null until created, closed on success, aborted in
            // the catch.
            var jobClient = default(JobManagementServiceClient);
            try
            {
                jobClient = GetService<IDesigntimeJobHostManagementService>().
                    CreateJobManagementService(jobHostId);
                JobData jobData = jobClient.StopJob(jobDefinitionId);
                // Blocks this request for 2 * 1000 ms, that is two seconds, so the GetJob below
                // reports the state two seconds after the stop request.
                Thread.Sleep(2 * 1000);
                jobData = jobClient.GetJob(jobDefinitionId);
                jobClient.Close();
                UpdateViewStateList(jobData, null);
            }
            catch (Exception ex)
            {
                if (jobClient !=null)
                {
                    jobClient.Abort();
                }
                ExceptionHandler(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enables the job.
        /// </summary>
        /// <param name="jobHostId">The job host id.</param>
        /// <param name="jobDefinitionId">The job definition id.</param>
        /// <returns></returns>
        private bool EnableJob(string jobHostId, Guid jobDefinitionId)
        {
            try
            {
                // Enabling goes through the design-time service by definition Id alone. The host
                // Id is used only afterwards, to re-read the job.
                GetService<IDesigntimeJobHostManagementService>().
                    EnableJob(jobDefinitionId);
                // Waits two seconds before the re-reads, blocking the request thread.
                Thread.Sleep(2 * 1000);
                var jobData = GetJobData(jobHostId, jobDefinitionId);
                var jobDefinitionData = GetJobDefinition(jobDefinitionId);
                // Supplying both the JobData and the definition lets UpdateViewStateList update
                // the Enable column as well. If GetJobData returned null, only Enable is updated
                // from the definition.
                UpdateViewStateList(jobData, jobDefinitionData);
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disables the job.
        /// </summary>
        /// <param name="jobHostId">The job host id.</param>
        /// <param name="jobDefinitionId">The job definition id.</param>
        /// <returns></returns>
        private bool DisableJob(string jobHostId, Guid jobDefinitionId)
        {
            try
            {
                // Mirrors EnableJob: a definition-level call, a two-second pause, then both
                // re-reads feeding UpdateViewStateList.
                GetService<IDesigntimeJobHostManagementService>().
                    DisableJob(jobDefinitionId);
                Thread.Sleep(2 * 1000);
                var jobData = GetJobData(jobHostId, jobDefinitionId);
                var jobDefinitionData = GetJobDefinition(jobDefinitionId);
                UpdateViewStateList(jobData, jobDefinitionData);
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the job.
        /// </summary>
        /// <returns></returns>
        private bool DeleteJob(Guid jobDefinitionId)
        {
            try
            {
                // Deletion is by definition Id only, with no host call.
                GetService<IDesigntimeJobHostManagementService>().
                    DeleteJobDefinition(jobDefinitionId);
                Thread.Sleep(2 * 1000);
                // The whole list is reloaded after the pause, and the reload no longer contains
                // the deleted row. Patching by Id, as the other actions do, would leave that row
                // in place.
                CurrentJobsManagementList = GetJobManagementItemListByComboValue();
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the job management item list that populate the grid.
        /// </summary>
        /// <param name="jobHostName">Job host name.</param>
        /// <param name="jobHostId">Job host id.</param>
        /// <returns></returns>
        private List<JobManagementItem> GetJobManagementItemList(string jobHostName, string jobHostId)
        {
            // Starts empty, so a null or empty host name returns no rows.
            var JobsManagementItemList = new List<JobManagementItem>();
            if (!string.IsNullOrEmpty(jobHostName))
            {
                var jobDefinitionList = GetJobsDefinitions(jobHostName);
                if (jobDefinitionList.Count > 0)
                {
                    // Each definition becomes a row, and HostId is taken from the combo value
                    // passed in. Type is the DisplayNameAttribute text on the definition's command
                    // type, or an empty string when the attribute is missing. Editable comes from
                    // CommandMetadataAttribute and is false when that attribute is missing.
                    // Inherited attributes are not searched.
                    JobsManagementItemList = jobDefinitionList.Select(
                    item => new JobManagementItem() 
                    {
                        HostName = item.HostName,
                        HostId = jobHostId,
                        Name = item.Name,
                        Enable = item.Enabled,
                        Id = item.Id,
                        Type = ((DisplayNameAttribute)item.Command.GetType().GetCustomAttributes(typeof(DisplayNameAttribute), false).FirstOrDefault())?.DisplayName ?? string.Empty,
                        Editable = ((CommandMetadataAttribute)item.Command.GetType().GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault())?.Editable ?? false
                    }).ToList();

                    // One GetJobs call fetches the data for all jobs on the host, and the rows are
                    // then joined to it by Id.
                    var jobsDataList = GetJobsData(jobHostId);
                    SetJobManagementItemProperties(JobsManagementItemList, jobsDataList);
                }
            }
            // Sorted by Name using the default string comparer. For example, definitions named
            // "Zeta" and "Alpha" come out as Alpha, then Zeta.
            return JobsManagementItemList.OrderBy(item => item.Name).ToList();
        }

        /// <summary>
        /// Gets the jobs data.
        /// </summary>
        /// <param name="hostId">The host id.</param>
        /// <returns></returns>
        private List<JobData> GetJobsData(string hostId)
        {
            JobManagementServiceClient jobsClient = null;
            List<JobData> jobDataList = new List<JobData>();
            jobsClient = GetService<IDesigntimeJobHostManagementService>().
                CreateJobManagementService(hostId);
            try
            {
                // On any failure the error is reported, the client is aborted, and an empty list
                // is returned. Every row then falls back to the Unknown values in
                // SetJobManagementItemProperties.
                jobDataList = jobsClient.GetJobs().ToList();
                jobsClient.Close();
            }
            catch (Exception ex)
            {
                if (jobsClient != null)
                {
                    jobsClient.Abort();
                }
                ExceptionHandler(ex);
            }

            return jobDataList;
        }

        /// <summary>
        /// Gets the job data.
        /// </summary>
        /// <param name="hostId">The host id.</param>
        /// <param name="jobId">The job id.</param>
        /// <returns></returns>
        private JobData GetJobData(string hostId, Guid jobId)
        {
            // Returns null when GetJob throws. UpdateViewStateList and GetStatus treat null as
            // meaning no run-time data.
            JobManagementServiceClient jobsClient = null;
            jobsClient = GetService<IDesigntimeJobHostManagementService>().
                CreateJobManagementService(hostId);
            JobData jobData = null;
            try
            {
                jobData = jobsClient.GetJob(jobId);
                jobsClient.Close();
            }
            catch (Exception ex)
            {
                if (jobsClient != null)
                {
                    jobsClient.Abort();
                }

                ExceptionHandler(ex);
            }

            return jobData;
        }

        /// <summary>
        /// Sets the on the fly job management item properties.
        /// </summary>
        /// <param name="jobManagementItemList">Job management item list.</param>
        /// <param name="jobsDataList">Job data.</param>
        private void SetJobManagementItemProperties(List<JobManagementItem> jobManagementItemList, List<JobData> jobsDataList)
        {
            // Fills the run-time fields of each row from the JobData with the same Id, changing
            // the row objects in place.
            if (jobManagementItemList.Count > 0)
            {
                foreach (var curJobManagementItem in jobManagementItemList)
                {
                    // A definition with no matching job on the host gets Active false, Status
                    // "Unknown", LastRunResult "Unknown", and null run times.
                    var JobDataItem = jobsDataList.Find((item) => item.Id == curJobManagementItem.Id);
                    curJobManagementItem.Active = JobDataItem != null ? JobDataItem.IsActive : false;
                    curJobManagementItem.Status = JobDataItem != null ? JobDataItem.State.ToString() : JobStateData.Unknown.ToString();
                    curJobManagementItem.LastRunTime = JobDataItem?.LastRunTime;
                    curJobManagementItem.NextRunTime = JobDataItem?.NextRunTime;
                    curJobManagementItem.LastRunResult = JobDataItem != null ? JobDataItem.LastRunResult.ToString() : JobResultData.Unknown.ToString();
                }
            }
        }

        /// <summary>
        /// Loads the jobs host combo box.
        /// </summary>
        private void LoadJobsHostComboBox()
        {
            // The items are cleared first, so a repeated call does not duplicate them. Each item
            // shows ServiceName, and its value is the host Id string that later reaches
            // CreateJobManagementService as jobHostId.
            var jobsHost = GetJobsHost();
            jobsHostComboBox.Items.Clear();
            if (jobsHost != null)
            {
                foreach (var item in jobsHost)
                {
                    jobsHostComboBox.Items.Add(new RadComboBoxItem(item.ServiceName, item.Id.ToString()));
                }
            }
        }

        /// <summary>
        /// Updates the view state list.
        /// </summary>
        /// <param name="jobData">Job data.</param>
        /// <param name="jobDefinition">Job definition.</param>
        private void UpdateViewStateList(JobData jobData, JobDefinition jobDefinition)
        {
            // Does nothing when no list is cached. A row is found by the JobData's Id, and when no
            // row matches the list is left unchanged.
            if (CurrentJobsManagementList != null)
            {
                if (jobData != null)
                {
                    var index = CurrentJobsManagementList.FindIndex((job => job.Id == jobData.Id));
                    if (index != -1)
                    {
                        CurrentJobsManagementList[index].Active = jobData.IsActive;
                        CurrentJobsManagementList[index].Status = jobData.State.ToString();
                        CurrentJobsManagementList[index].LastRunTime = jobData.LastRunTime;
                        CurrentJobsManagementList[index].NextRunTime = jobData.NextRunTime;
                        CurrentJobsManagementList[index].LastRunResult = jobData.LastRunResult.ToString();
                        // Because && binds tighter than ?:, Enable is replaced only when a
                        // definition was passed and its Id equals the job's. StartJob and StopJob
                        // pass null, so the row keeps its current Enable flag.
                        CurrentJobsManagementList[index].Enable = jobDefinition != null &&
                            jobDefinition.Id == jobData.Id ? jobDefinition.Enabled : CurrentJobsManagementList[index].Enable;
                    }
                }
                else
                {
                    // Without run-time data, only the Enable flag is taken from the definition,
                    // and nothing changes if the definition is null as well.
                    UpdateViewStateListEnableByJobDefinition(jobDefinition);
                }
            }
        }

        /// <summary>
        /// Updates the view state list enable by job definition.
        /// </summary>
        /// <param name="jobDefinition">Job definition.</param>
        private void UpdateViewStateListEnableByJobDefinition(JobDefinition jobDefinition)
        {
            // Requires both a cached list and a definition. A definition whose Id matches no row
            // changes nothing.
            if (CurrentJobsManagementList != null && jobDefinition != null)
            {
                var index = CurrentJobsManagementList.FindIndex((job => job.Id == jobDefinition.Id));
                if (index != -1)
                {
                    CurrentJobsManagementList[index].Enable = jobDefinition.Enabled;
                }
            }
        }

        /// <summary>
        /// Exceptions the handler.
        /// </summary>
        /// <param name="ex">The ex.</param>
        private void ExceptionHandler(Exception ex)
        {
            // Traces the exception when error tracing is on, and shows it through IUIService when
            // that service is available. It never rethrows, so each caller decides its own return
            // value after calling it.
            var traceWriter = DiagnosticUtility.Designtime;
            if (traceWriter.ShouldTraceError)
            {
                traceWriter.TraceErrorData(ex);
            }
            var uiService = GetService<IUIService>();
            if (uiService != null)
            {
                uiService.ShowError(ex);
            }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <param name="hostId">The host id.</param>
        /// <param name="jobId">The job id.</param>
        /// <returns></returns>
        private string GetStatus(string hostId, string jobId)
        {
            // Returns the job's State enum name, or an empty string when GetJobData returns null.
            var status = string.Empty;

            var jobData = GetJobData(hostId, new Guid(jobId));
            if (jobData != null)
            {
                status = jobData.State.ToString();
            }

            return status;
        }

        /// <summary>
        /// Runs the client check job status function.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <param name="status">The status.</param>
        /// <param name="jobHostId">The job host id.</param>
        private void RunClientCheckJobStatusFunction(string jobId, string status, string jobHostId, string statusLoadingImgId)
        {
            // Builds the client call checkJobStatus(jobId, status, hostId, imageId), showing
            // RecyclePending with a space. For example, status "RecyclePending" becomes the
            // argument 'Recycle Pending'.
            var updateFunction = $"checkJobStatus('{jobId}', '{status.ToString().Replace("RecyclePending", "Recycle Pending")}', '{jobHostId}', '{statusLoadingImgId}');";
            // The key contains the job Id, so at most one status check is registered per job in a
            // response.
            ScriptManager.RegisterStartupScript(this, GetType(), $"checkJobStatus_{jobId}", updateFunction, true);
        }

        /// <summary>
        /// Sets the HTML direction.
        /// </summary>
        private void SetHtmlDirection()
        {
            // The user's Ltr flag picks the direction. With Ltr false, the container gets the
            // class "administration-grid-main-rtl", and dir="rtl" is set on the grid table, the
            // filter menu and the body. The refresh button also gets "refreshBtn-rtl" appended to
            // its existing classes.
            var isLtr = CurrentUser.CurrentUserInfo.Ltr;
            var direction = isLtr ? "ltr" : "rtl";
            MainContainer.Attributes.Add("class", $"administration-grid-main-{direction}");
            JobsDefinitionRadGrid.MasterTableView.Attributes.Add("dir", direction);
            JobsDefinitionRadGrid.FilterMenu.Attributes.Add("dir", direction);
            body.Attributes.Add("dir", direction);
            RefreshGridLinkButton.CssClass = $"{RefreshGridLinkButton.CssClass} refreshBtn-{direction}";
        }

        /// <summary>
        /// Sets the rad grid columns header text.
        /// </summary>
        private void SetRadGridColumnsHeaderText()
        {
            // Each header comes from the resources, with an English fallback when
            // ResourceManager.GetString returns null for a missing key. ActiveOnHost uses the
            // typed resource property and has no fallback. The names passed to GetColumn must
            // match the grid's column unique names.
            if (JobsDefinitionRadGrid.MasterTableView != null)
            {
                JobsDefinitionRadGrid.MasterTableView.GetColumn("Name").HeaderText =
                    DesignRs.ResourceManager.GetString("JobName") != null ?
                    DesignRs.ResourceManager.GetString("JobName") : "Name";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("Type").HeaderText =
                    DesignRs.ResourceManager.GetString("Type") != null ?
                    DesignRs.ResourceManager.GetString("Type") : "Type";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("Status").HeaderText =
                    DesignRs.ResourceManager.GetString("JobStatus") != null ?
                    DesignRs.ResourceManager.GetString("JobStatus") : "Status";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("LastRunResult").HeaderText =
                    DesignRs.ResourceManager.GetString("LastRunResult") != null ?
                    DesignRs.ResourceManager.GetString("LastRunResult") : "Last Run Result";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("LastRunTime").HeaderText =
                    DesignRs.ResourceManager.GetString("LastRunTime") != null ?
                    DesignRs.ResourceManager.GetString("LastRunTime") : "Last Run Time";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("NextRunTime").HeaderText =
                    DesignRs.ResourceManager.GetString("NextRunTime") != null ?
                    DesignRs.ResourceManager.GetString("NextRunTime") : "Next Run Time";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("ActiveOnHost").HeaderText =
                    DesignRs.ActiveOnHost;

                JobsDefinitionRadGrid.MasterTableView.GetColumn("StartStop").HeaderText =
                    DesignRs.ResourceManager.GetString("StartStop") != null ?
                    DesignRs.ResourceManager.GetString("StartStop") : "Start / Stop";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("EnableDisable").HeaderText =
                    DesignRs.ResourceManager.GetString("EnableDisable") != null ?
                    DesignRs.ResourceManager.GetString("EnableDisable") : "Enable / Disable";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("Delete").HeaderText =
                    DesignRs.ResourceManager.GetString("Delete") != null ?
                    DesignRs.ResourceManager.GetString("Delete") : "Delete";

                JobsDefinitionRadGrid.MasterTableView.GetColumn("History").HeaderText =
                    DesignRs.ResourceManager.GetString("History") != null ?
                    DesignRs.ResourceManager.GetString("History") : "History";
            }
        }

        /// <summary>
        /// Sets the controls text.
        /// </summary>
        private void SetControlsText()
        {
            tableNameLabel.Text = DesignRs.JobManagement;
            // Uses the same fallback pattern as the column headers: the resource text when the key
            // exists, otherwise the English literal.
            JobsHostLabel.Text = DesignRs.ResourceManager.GetString("JobsHost") != null ?
                DesignRs.ResourceManager.GetString("JobsHost") : "Jobs Host";

            // This text is shown when the grid has no rows, for example when no host is selected
            // or the selected host has no definitions.
            JobsDefinitionRadGrid.MasterTableView.NoRecordsText = DesignRs.ResourceManager.GetString("JobsManagementNoMasterRecordsText") != null ?
                DesignRs.ResourceManager.GetString("JobsManagementNoMasterRecordsText") : "There are no jobs in this host selection.";

            RefreshGridLinkButton.ToolTip = DesignRs.ResourceManager.GetString("JobsManagementRefreshGrid") != null ?
                DesignRs.ResourceManager.GetString("JobsManagementRefreshGrid") : "Refresh Grid";
        }

        /// <summary>
        /// Sets the link buttons tool tip.
        /// </summary>
        /// <param name="EnableJobLinkButton">The enable job link button.</param>
        /// <param name="DisableJobLinkButton">The disable job link button.</param>
        private void SetLinkButtonsToolTip(
            LinkButton EnableJobLinkButton,
            LinkButton DisableJobLinkButton,
            LinkButton StartJobLinkButton,
            LinkButton StopJobLinkButton,
            LinkButton StartJobDisableLinkButton,
            LinkButton StopJobDisableLinkButton,
            LinkButton DeleteLinkButton,
            LinkButton DeleteJobDisableLinkButton,
            LinkButton JobHistoryLinkButton)
        {
            // Each disabled-state button gets the same tooltip as its active counterpart, and the
            // text is read from the same resource key.
            StartJobDisableLinkButton.ToolTip = DesignRs.ResourceManager.GetString("StartJobToolTip") != null ?
              DesignRs.ResourceManager.GetString("StartJobToolTip") : "Start Job";

            StartJobLinkButton.ToolTip = DesignRs.ResourceManager.GetString("StartJobToolTip") != null ?
                DesignRs.ResourceManager.GetString("StartJobToolTip") : "Start Job";

            StopJobLinkButton.ToolTip = DesignRs.ResourceManager.GetString("StopJobToolTip") != null ?
                DesignRs.ResourceManager.GetString("StopJobToolTip") : "Stop Job";

            StopJobDisableLinkButton.ToolTip = DesignRs.ResourceManager.GetString("StopJobToolTip") != null ?
                DesignRs.ResourceManager.GetString("StopJobToolTip") : "Stop Job";

            EnableJobLinkButton.ToolTip = DesignRs.ResourceManager.GetString("EnableJobToolTip") != null ?
                DesignRs.ResourceManager.GetString("EnableJobToolTip") : "Enable Job";

            DisableJobLinkButton.ToolTip = DesignRs.ResourceManager.GetString("DisableJobToolTip") != null ?
                DesignRs.ResourceManager.GetString("DisableJobToolTip") : "Disable Job";

            DeleteLinkButton.ToolTip = DesignRs.ResourceManager.GetString("DeleteJobToolTip") != null ?
                DesignRs.ResourceManager.GetString("DeleteJobToolTip") : "Delete Job";

            DeleteJobDisableLinkButton.ToolTip = DesignRs.ResourceManager.GetString("DeleteJobToolTip") != null ?
                DesignRs.ResourceManager.GetString("DeleteJobToolTip") : "Delete Job";

            JobHistoryLinkButton.ToolTip = DesignRs.ResourceManager.GetString("JobHistoryToolTip") != null ?
                DesignRs.ResourceManager.GetString("JobHistoryToolTip") : "Job History";
        }
        protected override void SetStyles()
        {
            // Registers the shared jQuery UI theme and this page's stylesheet, each through
            // RegisterStyleSheet.
            RegisterStyleSheet("jqueryui1816custom", PathUtil.SharedResourcesVirtualPath + "styles/jquery-ui-1.8.16.custom.css");
            RegisterStyleSheet("jobsManagementcss", "~/Web/UI/Jobs/Resources/Styles/JobsManagement.css");
        }

        /// <summary>
        /// Sets the scripts.
        /// </summary>
        private void SetScripts()
        {
            // Both scripts use fixed keys, and ClientScriptManager ignores a second registration
            // with the same type and key, so the call on every request adds each include once.
            Page.ClientScript.RegisterClientScriptInclude("jsjquery171js", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jQuery/jquery-1.7.1.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("jsquery1816custom", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jQuery/jquery-ui-1.8.16.custom.min.js"));
        }

        /// <summary>
        /// Helper method to register stylesheet into web page.
        /// </summary>
        /// <param name="name"> Stylesheet name. </param>
        /// <param name="virtualPath"> Virtual path, root path will be added to the start of virtual path. </param>
        private void RegisterStyleSheet(string name, string virtualPath)
        {
            // With a server-side head, a link control with this ID is added to it. Otherwise the
            // same link markup is written as a client script block, with addScriptTags false so it
            // is emitted as written.
            string url = UrlUtility.GetFingerprint(virtualPath);
            if (Page.Header != null)
            {
                var cssLink = new HtmlLink();
                cssLink.ID = name;
                cssLink.Href = url;
                cssLink.Attributes["rel"] = "stylesheet";
                cssLink.Attributes["type"] = "text/css";
                Page.Header.Controls.Add(cssLink);
            }
            else
            {
                ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), name,
                   "<link href=\"" + url + "\" type=\"text/css\" rel=\"stylesheet\" />", false);
            }
        }
    }
}
