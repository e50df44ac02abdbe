namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataActivityTransactionDetails
    {
        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.CheckBox EnableTransactionCheckBox;

        protected global::System.Web.UI.WebControls.Label TransactionTimeoutLabel;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.TextBox TransactionTimeoutTextBox;

        protected global::System.Web.UI.WebControls.TextBox MaximumRowsToProcessTextBox;

        protected global::System.Web.UI.WebControls.CheckBox FailOnMaximumRowsCheckBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator TransactionTimeoutRequiredValidator;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator TransactionTimeoutRegExValidator;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator MaximumRowsRegExValidator;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator MaximumRowsToProcessTextBoxReqFieldValidator;
    }
}
