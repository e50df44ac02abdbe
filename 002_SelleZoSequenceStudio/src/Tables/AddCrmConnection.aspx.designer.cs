namespace SelleZo.Sequence.Studio.Tables
{
    public partial class AddCrmConnection
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary;

        protected global::SelleZo.Sequence.CrmConnector.Design.Web.UI.Crm.CrmConnectionEditor CrmConnectionControl;
    }
}
