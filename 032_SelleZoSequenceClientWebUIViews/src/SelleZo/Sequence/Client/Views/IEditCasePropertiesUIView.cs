namespace SelleZo.Sequence.Client.Views
{
	/// <summary>
	/// The view that edits the properties of one case, or of several at once.
	/// </summary>
	public interface IEditCasePropertiesUIView : IUIView
	{
	}
}
