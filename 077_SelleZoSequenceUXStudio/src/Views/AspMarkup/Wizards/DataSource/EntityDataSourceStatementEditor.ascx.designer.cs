namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{


	public partial class EntityDataSourceStatementEditor {

		/// <summary>
		/// AutoGenerateCheckBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.CheckBox AutoGenerateCheckBox;

		/// <summary>
		/// ExpressionLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label ExpressionLabel;

		/// <summary>
		/// ExpressionTextUpdatePanel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.UpdatePanel ExpressionTextUpdatePanel;

		/// <summary>
		/// ExpressionTextBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.TextBox ExpressionTextBox;

		/// <summary>
		/// ParametersList control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.ParametersList ParametersList;
	}
}
