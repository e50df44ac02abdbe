namespace SelleZo.Sequence.Design.Web.UI.Security.Tables
{
    public partial class CredentialsManagement
    {
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected global::System.Web.UI.HtmlControls.HtmlControl HtmlTag;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::SelleZo.Rad.Web.UI.RadScriptManager RadScriptManager;

        protected global::SelleZo.Rad.Web.UI.RadWindow ExportRadWindow;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm ExportWizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ExportWizardPage;

        protected global::System.Web.UI.UpdatePanel CredentialsDefinitionUpdatePanel;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl gridTitle;

        protected global::System.Web.UI.WebControls.Label CredentialsTitleLabel;

        protected global::System.Web.UI.WebControls.Image ExportImage;

        protected global::SelleZo.Rad.Web.UI.RadGrid CredentialsDefinitionRadGrid;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button AddButton;

        protected global::SelleZo.Rad.Web.UI.RadContextMenu TypeContextMenu;
    }
}
