namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class NumberFilterProperties
    {
        protected global::System.Web.UI.WebControls.DropDownList NumberTypeDropDownList;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator NumberTypeValidator;
    }
}
