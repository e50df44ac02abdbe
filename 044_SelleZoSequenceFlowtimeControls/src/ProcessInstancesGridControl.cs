/*
 * Server-side settings for a client-side process instances grid widget, kept in view state and
 * exposed as widget options for the script registered during pre-render. The workflow and
 * workspace identifiers are resolved from several sources. For WorkflowId, the WorkflowId query
 * string wins, then view state, then the active workflow of a workspace found through the workflow
 * definition service. WorkspaceId is derived from the resolved workflow first, then falls back to
 * the query string and view state. MonitoringPageUrl picks a per-workspace URL from
 * MonitoringPagesUrls, else DefaultMonitoringPageUrl. Each setter calls NotifyPropertyChanged only
 * when the value differs from the current getter result, then stores the value in either case.
 */
using SelleZo.Sequence.Repository;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Represents an process instances grid widget.
    /// </summary>
    public class ProcessInstancesGridControl : InstancesGridControl
    {
        #region Controls

        /// <summary>
        /// Panel containing the aggregated panels for both details and grid.
        /// </summary>
        protected Panel InstancesContainer;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the workflow identifier.
        /// </summary>
        [WidgetOption("workflowId")]
        public Guid WorkflowId
        {
            get
            {
                // The query string beats view state, so a value stored through the setter is not
                // returned while the request carries a parsable WorkflowId.
                Guid workflowId;
                if (GuidUtil.TryParse(Request.QueryString["WorkflowId"], out workflowId))
                    return workflowId;

                // Guid.Empty stands for "not set"; only then is a workspace consulted.
                workflowId =  this.ViewState.Get<Guid>("WorkflowId", Guid.Empty);
                if (workflowId == Guid.Empty)
                {
                    Guid workspaceId;
                    // The workspace id comes from the workflowSpaceId query string, else from the
                    // same view state key the WorkspaceId setter writes.
                    if (!GuidUtil.TryParse(Request.QueryString["workflowSpaceId"], out workspaceId))
                        workspaceId = this.ViewState.Get<Guid>("workflowSpaceId", Guid.Empty);

                    WorkflowSpace space;
                    // A workspace the service can find supplies its active workflow id; otherwise
                    // the result stays Guid.Empty. Example: no WorkflowId anywhere but
                    // workflowSpaceId=S in the query string yields the id of S's active workflow.
                    if (workspaceId != Guid.Empty && this.Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflowSpace(workspaceId, out space))
                        workflowId = space.ActiveWorkflow.Id;
                }

                return workflowId;
            }
            set
            {
                // The comparison uses the resolved getter value, which can come from the query
                // string or the workspace fallback rather than from the stored value.
                if (value != this.WorkflowId)
                {
                    this.NotifyPropertyChanged("WorkflowId");
                }

                this.ViewState.Set<Guid>("WorkflowId", value);
            }
        }

        /// <summary>
        /// Gets or sets the workflow space identifier.
        /// </summary>
        [WidgetOption("workspaceId")]
        public Guid WorkspaceId
        {
            get
            {
                Guid workspaceId = Guid.Empty;
                // A resolved workflow decides the workspace ahead of the query string and view
                // state. When WorkflowId itself came from workflowSpaceId, this reaches the same
                // workspace again through its active workflow.
                if (this.WorkflowId != Guid.Empty)
                {
                    workspaceId = this.Engine.GetService<IWorkflowDefinitionService>().GetWorkflow(this.WorkflowId).Space.Id;
                }

                // Reached only when no workflow resolved or its space id is empty; a failed parse
                // leaves Guid.Empty for the view state fallback.
                if (workspaceId == Guid.Empty)
                    GuidUtil.TryParse(Request.QueryString["workflowSpaceId"], out workspaceId);

                if (workspaceId == Guid.Empty)
                    workspaceId = this.ViewState.Get<Guid>("workflowSpaceId", Guid.Empty);

                return workspaceId;
            }
            set
            {
                if (value != this.WorkspaceId)
                {
                    this.NotifyPropertyChanged("workflowSpaceId");
                }

                this.ViewState.Set<Guid>("workflowSpaceId", value);
            }
        }

        /// <summary>
        /// Gets or sets the flag that determines if the quick search area is visible.
        /// </summary>
        [WidgetOption("displayQuickSearchArea")]
        public bool DisplayQuickSearchArea
        {
            get
            {
                // Visible unless explicitly turned off.
                return this.ViewState.Get<bool>("DisplayQuickSearchArea", true);
            }
            set
            {
                if (value != this.DisplayQuickSearchArea)
                {
                    this.NotifyPropertyChanged("DisplayQuickSearchArea");
                }

                this.ViewState.Set<bool>("DisplayQuickSearchArea", value);
            }
        }

        /// <summary>
        /// Gets or sets the flag that determines if the quick search area is expanded.
        /// </summary>
        [WidgetOption("expandQuickSearchArea")]
        public bool ExpandQuickSearchArea
        {
            get
            {
                return this.ViewState.Get<bool>("ExpandQuickSearchArea", false);
            }
            set
            {
                if (value != this.ExpandQuickSearchArea)
                {
                    this.NotifyPropertyChanged("ExpandQuickSearchArea");
                }

                this.ViewState.Set<bool>("ExpandQuickSearchArea", value);
            }
        }

        /// <summary>
        /// Gets or sets wether to show the link to the monitoring page.
        /// </summary>
        [WidgetOption("displayMonitoringLink")]
        public bool DisplayMonitoringLink
        {
            get
            {
                return this.ViewState.Get<bool>("DisplayMonitoringLink", true);
            }
            set
            {
                if (value != this.DisplayMonitoringLink)
                {
                    this.NotifyPropertyChanged("DisplayMonitoringLink");
                }

                this.ViewState.Set<bool>("DisplayMonitoringLink", value);
            }
        }

        
        public Dictionary<Guid, string> MonitoringPagesUrls
        {
            get
            {
                // Created lazily and kept in view state, so entries added to the returned
                // dictionary persist with the control's state.
                if (this.ViewState["MonitoringPagesUrls"] == null)
                {
                    this.ViewState.Set<Dictionary<Guid, string>>("MonitoringPagesUrls", new Dictionary<Guid, string>());
                }
                return this.ViewState.Get<Dictionary<Guid, string>>("MonitoringPagesUrls");
            }
            set
            {
                // Compares contents, not references. A null value differs from the stored
                // dictionary, so it raises a notification and is stored; the next get then
                // replaces it with a new empty dictionary.
                if (!value.DictionaryEqual(this.MonitoringPagesUrls))
                {
                    this.NotifyPropertyChanged("MonitoringPagesUrls");
                }

                this.ViewState.Set<Dictionary<Guid, string>>("MonitoringPagesUrls", value);
            }
        }

        public string DefaultMonitoringPageUrl
        {
            get
            {
                // Relative URL used whenever MonitoringPagesUrls has no entry for the current
                // workspace.
                return this.ViewState.Get<string>("DefaultMonitoringPageUrl", "monitoring/default.aspx");
            }
            set
            {
                if (value != this.DefaultMonitoringPageUrl)
                {
                    this.NotifyPropertyChanged("DefaultMonitoringPageUrl");
                }

                this.ViewState.Set<string>("DefaultMonitoringPageUrl", value);
            }
        }

        /// <summary>
        /// Gets the url to the monitoring page.
        /// </summary>
        [WidgetOption("monitoringPageUrl")]
        public string MonitoringPageUrl
        {
            get
            {
                string monitoringPageUrl;
                // Keyed by the resolved WorkspaceId. Example: with {A: "a.aspx"} and WorkspaceId A
                // the result is "a.aspx"; for any other workspace, including Guid.Empty, it is
                // DefaultMonitoringPageUrl.
                if (!this.MonitoringPagesUrls.TryGetValue(this.WorkspaceId, out monitoringPageUrl))
                    monitoringPageUrl = DefaultMonitoringPageUrl;

                return monitoringPageUrl;
            }
        }

        /// <summary>
        /// Gets or sets the target for the redirect.
        /// </summary>
        [WidgetOption("monitoringPageUrlTarget")]
        public String MonitoringPageUrlTarget
        {
            get
            {
                // Defaults to opening the monitoring page in the same window.
                return this.ViewState.Get<String>("MonitoringPageUrlTarget", "_self");
            }
            set
            {
                if (value != this.MonitoringPageUrlTarget)
                {
                    this.NotifyPropertyChanged("MonitoringPageUrlTarget");
                }
                this.ViewState.Set<String>("MonitoringPageUrlTarget", value);
            }
        }
        #endregion

        #region WidgetControl override
        /// <summary>
        /// Gets the container panel.
        /// </summary>
        protected override Panel ContainerPanel
        {
            get { return this.InstancesContainer; }
        }

        /// <summary>
        /// Gets the client-side widget full name, if any.
        /// </summary>
        protected override String WidgetFullName
        {
            get { return "$ft.SEQFT.ProcessInstances"; }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registered after the base pre-render. The fixed key makes repeated registrations on
            // one page emit the fingerprinted script only once.
            this.Page.ClientScript.RegisterClientScriptInclude("processInstancesGridjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/processInstancesGrid.min.js"));
        }
        #endregion
    }
}
