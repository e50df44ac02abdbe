namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
	/// <summary>
	/// Specifies how properties are sorted in a System.Windows.Forms.PropertyGrid control.
	/// </summary>
	public enum PropertyGridSort
	{
		/// <summary>
		/// Properties are neither categorized nor sorted.
		/// </summary>
		NoSort,
		/// <summary>
		/// Properties are sorted alphabetically within each category but not categorized.
		/// </summary>
		Alphabetical,
		/// <summary>
		/// Properties are categorized but not sorted within each category.
		/// </summary>
		Categorized,
		/// <summary>
		/// Properties are categorized and sorted alphabetically within each category.
		/// </summary>
		CategorizedAlphabetical,
		/// <summary>
		/// Properties are sorted alphabetically within each category and all the categories are sorted alphabetically.
		/// </summary>
		AlphabeticalCategorizedAlphabetical
	}
}
