namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class RuntimeError
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.PlaceHolder ErrorHolder;
    }
}
