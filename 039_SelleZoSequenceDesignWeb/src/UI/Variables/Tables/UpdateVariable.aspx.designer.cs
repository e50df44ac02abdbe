namespace SelleZo.Sequence.Design.Web.UI.Variables.Tables
{
    public partial class UpdateVariable
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;
        protected global::System.Web.UI.WebControls.Label NameLabel;
        protected global::System.Web.UI.WebControls.TextBox Name;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator NameRequired;
        protected global::System.Web.UI.WebControls.CustomValidator NameUnique;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator NameSpecialCharacter;
        protected global::System.Web.UI.WebControls.Label AliasLabel;
        protected global::System.Web.UI.WebControls.TextBox Alias;
        protected global::System.Web.UI.WebControls.Label VariableTypesLable;
        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox VariableTypes;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator VariableTypesRequired;
        protected global::System.Web.UI.WebControls.Panel StringLengthPanel;
        protected global::System.Web.UI.WebControls.Label LengthLabel;
        protected global::SelleZo.Rad.Web.UI.RadNumericTextBox StringLength;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator StringSizeRequired;
        protected global::System.Web.UI.WebControls.CheckBox UsingMaxLength;
        protected global::System.Web.UI.WebControls.Label UsingMaxLengthLabel;
        protected global::System.Web.UI.WebControls.Label VisibleLabel;
        protected global::System.Web.UI.WebControls.CheckBox VisibleCheckbox;
    }
}
