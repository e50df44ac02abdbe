namespace SelleZo.Sequence.Studio
{
    public partial class ObsMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder header;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::SelleZo.Rad.Web.UI.RadScriptManager ScriptManager;

        protected global::System.Web.UI.WebControls.Label TableTitleLabel;

        protected global::SelleZo.Sequence.Studio.Controls.HelpLinkButton helpLinkButton;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder content;
    }
}
