namespace SelleZo.Sequence.Web.UI.Design
{
	using System.Web.UI.Design;
	using SelleZo.Sequence.Web.UI.DataAccess;

	/// <summary>
	/// <see cref="ControlDesigner"/> implementation for ODataEntityDataSource.
	/// </summary>
	public class ODataEntityDataSourceDesigner : ControlDesigner
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ODataEntityDataSourceDesigner"/> class.
		/// </summary>
		public ODataEntityDataSourceDesigner()
		{
		}

		/// <summary>
		/// Gets the markup text that represents the runtime appearance of the control at design time.
		/// </summary>
		/// <returns>Returns placeholder markup representing the ODataEntityDataSource.</returns>
		public override string GetDesignTimeHtml()
		{
			// The data source has no visual output, so the designer shows a placeholder box on the
			// design surface instead.
			return CreatePlaceHolderDesignTimeHtml();
		}
	}
}
