namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class VersionManagementControl
    {
        protected global::System.Web.UI.WebControls.Panel pnlGridView;
        protected global::System.Web.UI.WebControls.Label lblTitle;
        protected global::System.Web.UI.WebControls.Label lblElementName;
        protected global::System.Web.UI.WebControls.Label lblElementType;
        protected global::System.Web.UI.WebControls.Label lblDescription;
        protected global::SelleZo.Rad.Web.UI.RadGrid rgVersions;
        protected global::SelleZo.Rad.Web.UI.RadButton lbtnCreatePackage;
    }
}
