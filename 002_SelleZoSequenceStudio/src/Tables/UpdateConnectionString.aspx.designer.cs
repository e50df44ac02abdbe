namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateConnectionString
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::System.Web.UI.WebControls.Label lblName;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.Label lblReq1;

        protected global::System.Web.UI.WebControls.Label lblProvider;

        protected global::System.Web.UI.WebControls.TextBox txtProvider;

        protected global::System.Web.UI.WebControls.Label lblReq2;

        protected global::System.Web.UI.WebControls.Label lblConnectionString;

        protected global::System.Web.UI.WebControls.TextBox txtConnectionString;

        protected global::System.Web.UI.WebControls.Label lblReq3;

        protected global::System.Web.UI.WebControls.Button btnTest;
    }
}
