namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DateFilterProperties
    {
        protected global::System.Web.UI.WebControls.DropDownList DateTypeDropDownList;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator DateTypeValidator;
    }
}
