namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public partial class QueryEditRow
    {
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected global::System.Web.UI.HtmlControls.HtmlControl HtmlTag;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.AjaxManager ajaxManager;

        protected global::SelleZo.Sequence.Web.UI.DataManagerControl dmDataManager;

        protected global::System.Web.UI.WebControls.Label lblTitle;

        protected global::System.Web.UI.WebControls.DetailsView dvEditQuery;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button btnUpdate;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button btnClose;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsTableDataSource;
    }
}
