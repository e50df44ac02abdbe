namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// A tab of the explorer's top bar: its caption, whether it is the open one, and the value
	/// (Tag) the tabs view model navigates to when it is clicked.
	/// </summary>
	public class TabData
	{
		public string LocalizedName { get; set; }

		public bool Selected { get; set; }

		public string Tag { get; set; }
	}
}
