namespace SelleZo.Sequence.Studio.Tables
{
    public partial class TableAddPage
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm AddForm;

        protected global::SelleZo.Rad.Web.UI.RadScriptManager ScriptManager;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder titleHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder fieldsHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder rightButtonsHolder;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pageFooter;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnCancel;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder leftButtonsHolder;
    }
}
