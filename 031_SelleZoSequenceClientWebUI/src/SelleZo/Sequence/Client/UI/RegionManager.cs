using System;
using System.Collections.Generic;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.UI
{
	/// <summary>
	/// The regions of a root view by name. AddWithView puts the named view, made by the
	/// application's view factory, into the region with the model the web explorer application
	/// gives it, and keeps it, so that the application can give it a new model later.
	/// </summary>
	public class RegionManager : IRegionManager
	{
		private readonly IWorkflowExplorer application;
		private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>(StringComparer.Ordinal);
		private readonly Dictionary<string, IUIView> views = new Dictionary<string, IUIView>(StringComparer.Ordinal);

		public RegionManager(IWorkflowExplorer application)
		{
			this.application = application;
		}

		/// <summary>
		/// The region of the name; null when the root view has none (its bar is hidden).
		/// </summary>
		public IRegion this[string regionName]
		{
			get
			{
				IRegion region;
				return regions.TryGetValue(regionName, out region) ? region : null;
			}
		}

		/// <summary>
		/// A second region of the same name replaces the first.
		/// </summary>
		public void Add(IRegion region)
		{
			regions[region.Name] = region;
		}

		public void AddWithView<TView>(IRegion region, string viewName) where TView : IUIView
		{
			Add(region);
			TView view = application.CreateView<TView>(viewName);
			views[viewName] = view;
			var webApplication = application as Web.AspWorkflowExplorerApplication;
			if (webApplication != null)
			{
				webApplication.CreateRootViewModel(view);
			}
			region.Add(view);
		}

		/// <summary>
		/// The views AddWithView put into regions.
		/// </summary>
		public IEnumerable<IUIView> Views
		{
			get { return views.Values; }
		}

	}
}
