namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class UserPicker
    {
        protected global::System.Web.UI.WebControls.TextBox textBoxUser;

        protected global::System.Web.UI.HtmlControls.HtmlTableCell listUserCell;

        protected global::System.Web.UI.WebControls.ListBox listBoxUser;
    }
}
