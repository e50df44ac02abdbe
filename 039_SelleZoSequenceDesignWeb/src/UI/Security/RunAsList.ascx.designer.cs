namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public partial class RunAsList
    {
        protected global::System.Web.UI.WebControls.HiddenField NewRunAsHiddenField;

        protected global::System.Web.UI.WebControls.ListBox RunAsListDropDownList;

        protected global::System.Web.UI.WebControls.Button AddButton;

        protected global::System.Web.UI.WebControls.ListView typeListView;

        protected global::System.Web.UI.WebControls.Button EditButton;

        protected global::System.Web.UI.WebControls.Button RemoveButton;
    }
}
