namespace SelleZo.Sequence.Client.UI
{
	/// <summary>
	/// The host's service that shows a view in its region.
	/// </summary>
	public interface INavigationService
	{
		void Navigate(UIViewContext context);
	}
}
