namespace SelleZo.Sequence.Studio.Tables
{
    public partial class AddCrm2011Connection
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary;

        protected global::SelleZo.Sequence.CrmConnector.Crm2011.Design.Web.UI.CrmConnectionEditor CrmConnectionControl;
    }
}
