namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public partial class TableUpdatePage
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm UpdateForm;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder titleHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder fieldsHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder rightButtonsHolder;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pageFooter;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button btnUpdate;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button btnCancel;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder leftButtonsHolder;
    }
}
