namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class ProcessRecord
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UserControl ProcessInstancesGridControl;
    }
}
