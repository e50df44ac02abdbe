namespace SelleZo.Sequence.Analytics.Design.Deployment
{
    public partial class DashboardImportFrame
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary validationSummary;
        protected global::System.Web.UI.WebControls.FileUpload fileDashboardPackage;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hFilePath;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.CustomValidator cvalAttachment;
        protected global::System.Web.UI.WebControls.Button btnUpload;
    }
}
