namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public partial class TableAddPage
    {
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected global::System.Web.UI.HtmlControls.HtmlControl HtmlTag;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm AddForm;

        protected global::SelleZo.Rad.Web.UI.RadScriptManager ScriptManager;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder titleHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder fieldsHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder rightButtonsHolder;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pageFooter;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button btnAdd;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button btnCancel;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder leftButtonsHolder;
    }
}
