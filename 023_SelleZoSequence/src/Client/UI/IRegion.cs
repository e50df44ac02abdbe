namespace SelleZo.Sequence.Client.UI
{
	/// <summary>
	/// A named place of the root view that shows views.
	/// </summary>
	public interface IRegion
	{
		string Name { get; }

		void Add(object view);

		void Remove(object view);

		void Clear();
	}

	/// <summary>
	/// The regions of a root view, by name; AddWithView also puts the named view into the region.
	/// </summary>
	public interface IRegionManager
	{
		IRegion this[string regionName] { get; }

		void Add(IRegion region);

		void AddWithView<TView>(IRegion region, string viewName) where TView : Views.IUIView;
	}

	/// <summary>
	/// Where the root view shows the stage bar.
	/// </summary>
	public enum StageBarLocation
	{
		Top = 0,
		Bottom,
		Inline,
		Center
	}
}
