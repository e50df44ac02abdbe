namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{


	public partial class DataSourceWhereParametersWizard
	{

		/// <summary>
		/// DataSourceWizardForm control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm DataSourceWizardForm;

		/// <summary>
		/// DataSourceWizardTemplatePage control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage DataSourceWizardTemplatePage;
	}
}
