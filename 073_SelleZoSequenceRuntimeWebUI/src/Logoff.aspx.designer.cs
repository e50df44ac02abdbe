namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class Logoff
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Message;
    }
}
