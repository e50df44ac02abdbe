namespace SelleZo.Sequence.Studio.Administration
{
    public partial class WorkflowDashboard
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager;
        protected global::System.Web.UI.HtmlControls.HtmlTable mainTable;
        protected global::System.Web.UI.WebControls.Label workflowNameLabel;
        protected global::System.Web.UI.WebControls.Label versionDashboardLabel;
        protected global::System.Web.UI.WebControls.Label NumerOfInstancesLabel;
        protected global::System.Web.UI.WebControls.Label commonTasksLabel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl managePermissionAction;
        protected global::System.Web.UI.WebControls.LinkButton managePermissionLink;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl manageAccessPermissionAction;
        protected global::System.Web.UI.WebControls.LinkButton manageAccessPermissionLink;
        protected global::System.Web.UI.WebControls.LinkButton manageBusinessRulesLink;
        protected global::System.Web.UI.WebControls.LinkButton attachObjectLink;
        protected global::System.Web.UI.WebControls.LinkButton viewHistoryLink;
        protected global::System.Web.UI.WebControls.LinkButton exportWorkflowLink;
        protected global::System.Web.UI.WebControls.LinkButton errorHandlingLink;
        protected global::System.Web.UI.WebControls.LinkButton deleteProcessLink;
        protected global::System.Web.UI.WebControls.LinkButton openDebuggerLink;
        protected global::System.Web.UI.WebControls.Label averageWorkflowDurationTitle;
        protected global::System.Web.UI.WebControls.Label averageTaskDurationTitle;
        protected global::System.Web.UI.WebControls.Label quickViewLabel;
        protected global::System.Web.UI.WebControls.Label IdLabel;
        protected global::System.Web.UI.WebControls.Label versionLastUpdateOnLabel;
        protected global::System.Web.UI.WebControls.Label versionLastUpdateByLabel;
        protected global::System.Web.UI.WebControls.Label activeLabel;
        protected global::System.Web.UI.WebControls.Label LastInstnaceCreatedLabel;
        protected global::System.Web.UI.WebControls.Label totalInstancesNumberLabel;
        protected global::System.Web.UI.WebControls.Label openInstancesNumberLabel;
    }
}
