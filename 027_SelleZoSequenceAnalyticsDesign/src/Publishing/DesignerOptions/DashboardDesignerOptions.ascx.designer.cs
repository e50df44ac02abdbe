namespace SelleZo.Sequence.Analytics.Design.Publishing.DesignerOptions
{
    public partial class DashboardDesignerOptions
    {
        protected global::System.Web.UI.WebControls.Label lblReportingServices;
        protected global::System.Web.UI.WebControls.Label lblReportingServicesWebService;
        protected global::System.Web.UI.WebControls.TextBox txtReportingServicesUrl;
        protected global::System.Web.UI.WebControls.Label lblReportingServicesCredentials;
        protected global::System.Web.UI.WebControls.TextBox txtReportingServicesCredentials;
        protected global::System.Web.UI.WebControls.Button btnReportingServicesCredentials;
        protected global::System.Web.UI.WebControls.Label lblSharePoint;
        protected global::System.Web.UI.WebControls.Label lblPageListUrl;
        protected global::System.Web.UI.WebControls.TextBox txtPageListUrl;
        protected global::System.Web.UI.WebControls.Label lblSharePointCredentials;
        protected global::System.Web.UI.WebControls.TextBox txtSharePointCredentials;
        protected global::System.Web.UI.WebControls.Button btnSharePointCredentials;
    }
}
