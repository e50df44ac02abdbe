namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	public partial class FormFieldDataSourceList
	{
		protected global::System.Web.UI.WebControls.RadioButtonList TableTypeRadioButtonList;
		protected global::System.Web.UI.WebControls.ListBox UserTablesList;
		protected global::System.Web.UI.WebControls.ListBox SystemTablesList;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl EmptyPanel;
		protected global::System.Web.UI.WebControls.Label Label2;
		protected global::System.Web.UI.WebControls.TextBox TableAliasTextBox;
		protected global::System.Web.UI.WebControls.Button refreshMembersButton;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvTableAlias;
		protected global::System.Web.UI.HtmlControls.HtmlInputText TableIdTextBox;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow keyMembersRow;
		protected global::System.Web.UI.WebControls.DropDownList keyMembersDropDown;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvKeyName;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow displayMembersRow;
		protected global::System.Web.UI.WebControls.DropDownList displayMembersDropDown;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvDisplayName;
	}
}
