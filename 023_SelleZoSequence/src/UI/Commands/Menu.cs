using System.Collections.Generic;

namespace SelleZo.Sequence.UI.Commands
{
	/// <summary>
	/// A menu (the runtime portal's menus): its items in order, like a tool bar's.
	/// </summary>
	public class Menu
	{
		private readonly List<ToolBarItem> items = new List<ToolBarItem>();

		public string Id { get; set; }

		public IList<ToolBarItem> Items
		{
			get { return items; }
		}
	}
}
