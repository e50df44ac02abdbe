using System.Collections.Generic;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the tabs: the tabs, and the command that opens the one whose Tag the view put
	/// into SelectedValue.
	/// </summary>
	public class TabsViewModel : ViewModel<ITabsUIView>
	{
		public TabsViewModel(ITabsUIView view)
			: base(view)
		{
			Tabs = new List<TabData>();
		}

		public IList<TabData> Tabs { get; set; }

		public string SelectedValue { get; set; }

		public IDelegateCommand NavigateToContentCommand { get; set; }
	}
}
