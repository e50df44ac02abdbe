/*
 * Renders the administration dashboard for one solution, identified by the SolutionId query-string
 * value. The Solution property loads that solution once and caches it in a field, and the
 * master-workflow helpers read through it. CreateChildControls adds the master workflow's name and
 * its Edit and Change links. OnPreRender sets which task groups are visible and the layout
 * direction, sets every localized caption on first load only, then emits the client variables. The
 * delete handler runs earlier in a postback and queues a client call to
 * RefreshAndSelectRootSolutions.
 */
#pragma warning disable 1591

namespace SelleZo.Sequence.Studio.Administration
{
	using System;
	using System.Text;
	using SelleZo.Sequence;
	using SelleZo.Sequence.Configuration;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.Security.AccessControl;
	using SelleZo.Sequence.Design.Security.AccessControl;
	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.DiagnosticsTraces;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.Administration;
	using SelleZo.Sequence.Web.Extensions;
	using SelleZo.Sequence.Studio.Resources;
    

	public partial class SolutionDashboard : AdministrationSecuredPage
	{
		/// <summary>
		/// Parsed again from the query string on every access rather than stored. The boolean that
		/// TryParse returns is discarded, so whatever value it leaves in result is returned either
		/// way.
		/// </summary>
		protected Guid SolutionId
        {
		    get
		    {
		        Guid result;
                GuidUtil.TryParse(Page.Request.QueryString["SolutionId"], out result);
		        return result;
		    }
		}

	    /// <summary>
	    /// Backing field for Solution; once it is set, the same instance is reused for the rest of
	    /// the request. RegisterJSVariables reads this field directly.
	    /// </summary>
	    private Solution solution;

        protected Solution Solution
	    {
	        get
	        {
	            // Only a null field triggers a lookup, so a solution that TryGetSolution cannot
	            // find is looked up again on each access.
	            if (this.solution == null)
	            {
	                this.DefinitionService.TryGetSolution(this.SolutionId, out this.solution);
	            }
	            return this.solution;
	        }
	    }

        /// <summary>
        /// True only when the solution has a master-workflow link and that link resolves to a
        /// workflow; the other master-workflow members rely on both checks before dereferencing.
        /// </summary>
        private bool HasMasterWorkflow
        {
            get
            {
                return this.Solution.MasterWorkflow != null &&
                       this.Solution.MasterWorkflow.Workflow != null;
            }
        }

        /// <summary>
        /// Returns null instead of dereferencing when HasMasterWorkflow is false.
        /// </summary>
        private Workflow MasterWorkflow
        {
            get
            {
                if (this.HasMasterWorkflow)
                {
                    return this.Solution.MasterWorkflow.Workflow;
                }

                return null;
            }
        }

        protected void RegisterJSVariables()
		{
           StringBuilder javaScriptBuilder = new StringBuilder();
           // Each value is written inside double quotes as a global JavaScript variable; a Guid
           // appears in its default hyphenated 36-character form.
           javaScriptBuilder.AppendFormat("var solutionId = \"{0}\";", this.SolutionId);

            // spaceId and workflowId are defined only when a master workflow exists, so client
            // script sees them only on those pages.
            if(HasMasterWorkflow)
            {
                // The field is already populated here, because the HasMasterWorkflow check above
                // went through the Solution property.
                javaScriptBuilder.AppendFormat("var spaceId = \"{0}\";", this.solution.MasterWorkflow.ToId);
                javaScriptBuilder.AppendFormat("var workflowId = \"{0}\";", this.solution.MasterWorkflow.Workflow.Id);
            }

            javaScriptBuilder.AppendFormat("var deleteConfirm = \"{0}\";", RsText.ApproveDeleteSolution);
            javaScriptBuilder.AppendFormat("var deleteConfirm = \"{0}\";", RsText.ApproveDeleteSolution);

            // With addScriptTags set to true the text is wrapped in a script element; the type and
            // the key "vars" identify the block, so only the first registration under that pair in
            // a request is emitted.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "vars", javaScriptBuilder.ToString(), true);
		}

	    protected override void CreateChildControls()
	    {
	        base.CreateChildControls();
            // Nothing is added to masterWorkflowManage when there is no master workflow; otherwise
            // it holds the encoded name followed by "( Edit | Change )".
            if (this.HasMasterWorkflow)
            {
                var editMasterWorkflowLink = new System.Web.UI.WebControls.LinkButton();
                editMasterWorkflowLink.Text = RsText.Edit;
                editMasterWorkflowLink.ToolTip = RsText.EditMasterWorkflow;
                // Returning the OnActionClick result lets that client function cancel the postback
                // by returning false.
                editMasterWorkflowLink.OnClientClick = "return OnActionClick('EditMasterWorkflow');";

                var defineMasterWorkflowLink = new System.Web.UI.WebControls.LinkButton();
                defineMasterWorkflowLink.Text = RsText.Change;
                defineMasterWorkflowLink.ToolTip = RsText.ChangeMasterWorkflow;
                defineMasterWorkflowLink.OnClientClick = "return OnActionClick('DefineMasterWorkflow');";

                // LiteralControl writes its text without escaping, so the workflow name is
                // HTML-encoded first.
                this.masterWorkflowManage.Controls.Add(new System.Web.UI.LiteralControl(this.Server.HtmlEncode(this.MasterWorkflow.Name)));
                this.masterWorkflowManage.Controls.Add(new System.Web.UI.LiteralControl(" ( "));
                this.masterWorkflowManage.Controls.Add(editMasterWorkflowLink);
                this.masterWorkflowManage.Controls.Add(new System.Web.UI.LiteralControl(" | "));
                this.masterWorkflowManage.Controls.Add(defineMasterWorkflowLink);
                this.masterWorkflowManage.Controls.Add(new System.Web.UI.LiteralControl(" )"));
            }
	    }

	    protected override void OnPreRender(EventArgs e)
	    {
	        base.OnPreRender(e);

            // The solution's type id is compared with a fixed GUID, and the result decides whether
            // the hot-operation task group is shown.
            bool isHotOperation = (WfUtil.GetSolutionTypeId(this.Solution) == new Guid("2824333D-65EF-4E41-A458-493BE044769C"));
	        this.hotOperationCommonTasks.Visible = isHotOperation;
            // Exactly one of the two master-workflow task groups is visible, and this is
            // recomputed on every request.
            this.existMasterWorkflowTasks.Visible = this.HasMasterWorkflow;
            this.emptyMasterWorkflowTasks.Visible = !this.HasMasterWorkflow;

            this.mainTable.Style.Add("direction", this.Direction);
            this.mainTable.Attributes.Add("class", CurrentUser.CurrentUserInfo.Ltr ? "dashboard-left-alignment" : "dashboard-right-alignment");

            // Without a master workflow, both permission actions keep the visibility the markup
            // gives them; otherwise at most one is shown, chosen by the space's authorization
            // mode.
            if (this.Solution.MasterWorkflow != null && this.Solution.MasterWorkflow.Workflow != null)
	        {
                var authorizationMode = this.Solution.MasterWorkflow.Workflow.Space.Authorization.AuthorizationMode;
                this.managePermissionAction.Visible = (authorizationMode == WorkflowSpaceAuthorizationMode.OrganizationBased);
                this.manageAccessPermissionAction.Visible = (authorizationMode == WorkflowSpaceAuthorizationMode.RoleBased);
	        }

	        if (!Globalization.GlobalizationInfo.Current.IsLeftToRight)
            {
                body.Attributes["class"] = "bodyRtl";
            }

	        this.RegisterControlOnClient(this.solutionNameTextBox);

	        // Captions are set only on the first request; on postbacks the controls keep them
	        // through view state.
	        if (!this.IsPostBack)
	        {
                this.SolutionIdLabel.Text = string.Format("{0}: {1}", RsText.Id, this.Solution.Id.ToString());
                // The chained assignment gives the raw name to the text box's text and tooltip and
                // to the label's tooltip; only the label's Text, which renders as markup, is
                // HTML-encoded.
                this.solutionNameLabel.ToolTip = this.solutionNameTextBox.Text = this.solutionNameTextBox.ToolTip = this.Solution.Name;
                this.solutionNameLabel.Text = this.Server.HtmlEncode(this.Solution.Name);
                this.solutionLabel.Text = "&nbsp;" + RsText.Solution;            
                this.NumberOfCasesLabel.Text = RsText.NumberOfCasesPerMonth;
                this.averageSolutionDurationTitle.Text = RsText.AverageMasterWorkflowDuration;
                this.openCasesbyIntervalTitle.Text = RsText.OpenCasesByInterval;
                this.solutionCommonTasksLabel.Text = RsText.SolutionCommonTasks;
                this.masterWorkflowCommonTasksLabel.Text = RsText.MasterWorkflowCommonTasks;
                this.editDetailsLink.Text = RsText.OpenConfigurationWizard;
                this.exportPackageLink.Text = RsText.ExportPackage;
                this.deleteSolutionLink.Text = RsText.DeleteSolution;
                this.errorHandlingLink.Text = RsText.HandleRunningProcesses;
                this.attachObjectLink.Text = RsText.AttachObject;
                this.managePermissionLink.Text = RsText.ManagePermissions;
                this.manageAccessPermissionLink.Text = RsText.ManageAccessPermissions;
                this.viewHistoryLink.Text = RsText.ViewHistory;
                this.manageBusinessRulesLink.Text = RsText.ManageBusinessRules;                            
                this.openDebuggerLink.Text = RsText.OpenDebugger;                
                this.HotOperrationCommonTasksLabel.Text = RsText.HotOperrationCommonTasks;
                this.manageResourcesLink.Text = RsText.ManageResources;
                this.managePlansLink.Text = RsText.ManagePlan;
                this.NumberOfCasesNoData.Text = RsText.NoData;
                this.AverageSolutionDurationNoData.Text = RsText.NoData;
                this.OpenCasesbyIntervalNoData.Text = RsText.NoData;
                this.defineMasterWorkflowLink.Text = RsText.DefineMasterWorkflow;
                this.manageEffortLink.Text = RsText.ManageCaseEffort;
                this.manageStagesListLink.Text = RsText.ManageStagesList;
                this.manageVariablesLink.Text = RsText.ManageVariables;
                
                this.SoutionNameRequiredValidator.ErrorMessage = RsText.SolutionNameRequired;
                this.SoutionNameRegularExpressionValidator.ErrorMessage = RsText.SolutionNameNoContainSpecialcharacters;
                this.UniqueSolutionNameValidator.ErrorMessage = RsText.NameMustBeUnique;
            }
            // Runs on postbacks as well, so the client variables are present on every rendered
            // page.
            RegisterJSVariables();
	    }

        /// <summary>
        /// Postback events run before OnPreRender, which then keeps using the Solution instance
        /// cached in the field. The registered script calls RefreshAndSelectRootSolutions in the
        /// returned page.
        /// </summary>
        protected void OnDeleteSolutionLinkClick(object sender, EventArgs e)
        {
            this.DesignService.DeleteSolution(this.Solution);
			Page.ClientScript.RegisterClientScriptBlock(GetType(), "refresh", "RefreshAndSelectRootSolutions();", true);
        }

        protected void OnValidateSolution(object sender, EventArgs e)
        {

        }
	}
}

#pragma warning restore 1591
