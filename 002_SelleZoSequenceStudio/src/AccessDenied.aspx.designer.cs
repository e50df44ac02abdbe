namespace SelleZo.Sequence.Studio
{
    public partial class AccessDenied
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Message;
    }
}
