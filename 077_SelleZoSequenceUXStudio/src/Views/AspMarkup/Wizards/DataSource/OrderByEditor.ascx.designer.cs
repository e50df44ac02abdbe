namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{


	public partial class OrderByEditor {

		/// <summary>
		/// OrderByHeaderLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label OrderByHeaderLabel;

		/// <summary>
		/// OrderByConfigurationFormUpdatePanel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.UpdatePanel OrderByConfigurationFormUpdatePanel;

		/// <summary>
		/// SortBySelector control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.OrderByExpression SortBySelector;

		/// <summary>
		/// ThenByFirstSelector control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.OrderByExpression ThenByFirstSelector;

		/// <summary>
		/// ThenBySecondSelector control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.OrderByExpression ThenBySecondSelector;

		/// <summary>
		/// OrderByExpressionLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label OrderByExpressionLabel;

		/// <summary>
		/// OrderByExpressionTextBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.TextBox OrderByExpressionTextBox;
	}
}
