using SelleZo.Sequence.Client.UI;

namespace SelleZo.Sequence.Client.Views
{
	/// <summary>
	/// The explorer's root view: its regions and which of its bars it shows.
	/// </summary>
	public interface IWorkflowExplorerUIView : IUIView
	{
		IRegionManager RegionManager { get; }

		string Title { get; }

		bool IsFrame { get; set; }

		bool ShowHeader { get; set; }

		bool ShowSideBar { get; set; }

		bool ShowTopBar { get; set; }

		bool ShowToolBar { get; set; }

		bool ShowStageBar { get; set; }

		StageBarLocation StageBarLocation { get; set; }

		/// <summary>
		/// "expanded", "collapsed" or null.
		/// </summary>
		string SideBarInitialState { get; set; }
	}
}
