namespace SelleZo.Sequence.Studio.Administration
{
    public partial class SolutionDashboard
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager;
        protected global::System.Web.UI.HtmlControls.HtmlTable mainTable;
        protected global::System.Web.UI.WebControls.Label solutionNameLabel;
        protected global::System.Web.UI.WebControls.Label solutionLabel;
        protected global::System.Web.UI.WebControls.LinkButton editSolutionNameImage;
        protected global::System.Web.UI.WebControls.LinkButton saveSolutionNameImage;
        protected global::SelleZo.Rad.Web.UI.RadTextBox solutionNameTextBox;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator SoutionNameRequiredValidator;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator SoutionNameRegularExpressionValidator;
        protected global::System.Web.UI.WebControls.CustomValidator UniqueSolutionNameValidator;
        protected global::System.Web.UI.WebControls.Label NumberOfCasesLabel;
        protected global::System.Web.UI.WebControls.Label NumberOfCasesNoData;
        protected global::System.Web.UI.WebControls.Label solutionCommonTasksLabel;
        protected global::System.Web.UI.WebControls.Label SolutionIdLabel;
        protected global::System.Web.UI.WebControls.LinkButton editDetailsLink;
        protected global::System.Web.UI.WebControls.LinkButton exportPackageLink;
        protected global::System.Web.UI.WebControls.LinkButton deleteSolutionLink;
        protected global::System.Web.UI.WebControls.LinkButton validateSolutionLink;
        protected global::System.Web.UI.WebControls.Label masterWorkflowCommonTasksLabel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl existMasterWorkflowTasks;
        protected global::System.Web.UI.WebControls.Panel masterWorkflowManage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl managePermissionAction;
        protected global::System.Web.UI.WebControls.LinkButton managePermissionLink;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl manageAccessPermissionAction;
        protected global::System.Web.UI.WebControls.LinkButton manageAccessPermissionLink;
        protected global::System.Web.UI.WebControls.LinkButton manageBusinessRulesLink;
        protected global::System.Web.UI.WebControls.LinkButton attachObjectLink;
        protected global::System.Web.UI.WebControls.LinkButton viewHistoryLink;
        protected global::System.Web.UI.WebControls.LinkButton errorHandlingLink;
        protected global::System.Web.UI.WebControls.LinkButton openDebuggerLink;
        protected global::System.Web.UI.WebControls.LinkButton manageStagesListLink;
        protected global::System.Web.UI.WebControls.LinkButton manageVariablesLink;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl emptyMasterWorkflowTasks;
        protected global::System.Web.UI.WebControls.LinkButton defineMasterWorkflowLink;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hotOperationCommonTasks;
        protected global::System.Web.UI.WebControls.Label HotOperrationCommonTasksLabel;
        protected global::System.Web.UI.WebControls.LinkButton manageResourcesLink;
        protected global::System.Web.UI.WebControls.LinkButton managePlansLink;
        protected global::System.Web.UI.WebControls.LinkButton manageEffortLink;
        protected global::System.Web.UI.WebControls.LinkButton chooseContainerLink;
        protected global::System.Web.UI.WebControls.Label averageSolutionDurationTitle;
        protected global::System.Web.UI.WebControls.Label AverageSolutionDurationNoData;
        protected global::System.Web.UI.WebControls.Label openCasesbyIntervalTitle;
        protected global::System.Web.UI.WebControls.Label OpenCasesbyIntervalNoData;
    }
}
