namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class VersionsGridDetailsView
    {
        protected global::System.Web.UI.WebControls.Panel pnlGridView;

        protected global::SelleZo.Rad.Web.UI.RadGrid rgVersions;

        protected global::System.Web.UI.WebControls.LinkButton lbtnCreatePackage;
    }
}
