namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class AddDashboardDeploymentItem
    {
        protected global::System.Web.UI.WebControls.Label lblItemType;
        protected global::System.Web.UI.WebControls.DropDownList cmbItemTypes;
        protected global::System.Web.UI.UpdatePanel updatePanel;
        protected global::System.Web.UI.WebControls.Panel panelGrid;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.GridView gvItems;
        protected global::System.Web.UI.WebControls.Panel panelStoredProcedure;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary validationSummary;
        protected global::System.Web.UI.WebControls.TextBox txtStoredProcedure;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvStoredProcedure;
        protected global::System.Web.UI.WebControls.CustomValidator cvalStoredProcedure;
        protected global::System.Web.UI.WebControls.CheckBox chkIncludeDependencies;
    }
}
