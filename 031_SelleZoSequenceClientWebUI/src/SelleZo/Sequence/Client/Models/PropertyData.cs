namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// One row of a properties view: the property's name and display name, its value as shown
	/// and as it is (a View property holds the name of the view its cell opens), and any extra
	/// data the row needs (Tag).
	/// </summary>
	public class PropertyData
	{
		public PropertyData()
		{
			Visible = true;
		}

		public string Name { get; set; }

		public string LocalizedName { get; set; }

		public string Value { get; set; }

		public object RawValue { get; set; }

		public PropertyDataTypeKind TypeKind { get; set; }

		public bool Visible { get; set; }

		public object Tag { get; set; }
	}

	public enum PropertyDataTypeKind
	{
		Text = 0,

		/// <summary>
		/// RawValue names a view; the cell opens it in a dialog window.
		/// </summary>
		View
	}
}
