namespace SelleZo.Sequence.Studio
{
    public partial class AdministrationListDashboard
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager;

        protected global::System.Web.UI.WebControls.Label titleListLabel;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder hc;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.HelpLinkButton helpLinkButton;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder tb;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder pc;
    }
}
