namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    public partial class FormFieldDataSource
    {
        protected global::System.Web.UI.WebControls.HiddenField ComboTableNameHiddenField;

        protected global::System.Web.UI.WebControls.HiddenField CombKeyFieldHiddenField;

        protected global::System.Web.UI.WebControls.HiddenField ComboDisplayNameHiddenField;

        protected global::System.Web.UI.HtmlControls.HtmlTable AliasTable;

        protected global::System.Web.UI.WebControls.TextBox TableAliasTextBox;

        protected global::System.Web.UI.WebControls.TextBox NewFieldNameTextBox;

        protected global::System.Web.UI.WebControls.DropDownList NewFieldTypeDropDownList;

        protected global::System.Web.UI.WebControls.Button AddNewFieldButton;

        protected global::System.Web.UI.WebControls.ListBox FieldsListBox;

        protected global::System.Web.UI.WebControls.Button RemoveFieldButton;

        protected global::System.Web.UI.WebControls.TextBox SelectedFieldNameTextBox;

        protected global::System.Web.UI.WebControls.DropDownList SelectedValueFieldNameDropDownList;

        protected global::System.Web.UI.WebControls.DropDownList SelectedSortFieldNameDropDownList;
    }
}
