namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuitePropertiesEditor
    {
        protected global::System.Web.UI.WebControls.TextBox DashboardSuiteNameTextBox;
        protected global::System.Web.UI.WebControls.CustomValidator CustomValidatorExistingDashboardSuiteName;
        protected global::System.Web.UI.WebControls.TextBox DashboardSuiteAliasTextBox;
        protected global::System.Web.UI.WebControls.Label ContainerPanelMainLabel;
        protected global::System.Web.UI.WebControls.Label ContainerPanelSecLabel;
        protected global::System.Web.UI.WebControls.TextBox DashboardContainerTextbox;
        protected global::System.Web.UI.WebControls.Panel AuthorizationPolicyPanel;
        protected global::System.Web.UI.WebControls.Label AuthorizationPolicyMainLabel;
        protected global::System.Web.UI.WebControls.Label AuthorizationPolicySecLabel;
        protected global::SelleZo.Rad.Web.UI.RadComboBox AuthorizationPolicyCombo;
        protected global::System.Web.UI.WebControls.TextBox DashboardSuiteDescriptionTextArea;
    }
}
