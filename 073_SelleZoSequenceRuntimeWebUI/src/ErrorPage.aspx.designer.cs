namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class ErrorPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Image imgError;
        protected global::System.Web.UI.WebControls.Label lblMessage;
    }
}
