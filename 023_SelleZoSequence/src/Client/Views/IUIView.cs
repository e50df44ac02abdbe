namespace SelleZo.Sequence.Client.Views
{
	/// <summary>
	/// A view; its data context is the view model it shows.
	/// </summary>
	public interface IUIView
	{
		object DataContext { get; set; }
	}
}
