namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataDeleteActivityDetails
    {
        protected global::System.Web.UI.WebControls.TextBox TargetQueryTextBox;

        protected global::System.Web.UI.WebControls.CustomValidator TargetQueryCustomValidator;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator TargetQueryRequiredValidator;

        protected global::System.Web.UI.WebControls.Button TargetQueryExpressionButton;
    }
}
