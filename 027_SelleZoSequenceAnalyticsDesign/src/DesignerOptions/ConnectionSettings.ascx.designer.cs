namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
    public partial class ConnectionSettings
    {
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox SharepointConnectionNameTextBox;
        protected global::System.Web.UI.WebControls.HiddenField SharepointConnectionIdHidden;
        protected global::System.Web.UI.WebControls.Button OpenSharepointConnectionsButton;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox SsrsConnectionNameTextBox;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator SsrsConnectionRequiredValidator;
        protected global::System.Web.UI.WebControls.HiddenField SsrsConnectionIdHidden;
        protected global::System.Web.UI.WebControls.Button OpenReportingServiceConnectionsButton;
    }
}
