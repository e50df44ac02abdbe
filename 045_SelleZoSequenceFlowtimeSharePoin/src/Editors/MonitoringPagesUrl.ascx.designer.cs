namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public partial class MonitoringPagesUrl
    {
        protected global::System.Web.UI.UpdatePanel updatePanel1;

        protected global::System.Web.UI.WebControls.DataGrid monitoringUrlsDataGrid;

        protected global::System.Web.UI.WebControls.Button addButton;
    }
}
