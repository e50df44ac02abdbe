using System.Collections.Generic;
using System.Drawing;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
	/// <summary>
	/// Provides the interface for services that provides toolbox items.
	/// </summary>
	public interface IToolboxItemProvider
	{
		/// <summary>
		/// Gets the available categories for the toolbox items.
		/// </summary>
		IEnumerable<string> Categories { get; }

		/// <summary>
		/// Gets the items that this provider provides.
		/// </summary>
		IEnumerable<IToolboxItem> Items { get; }
	}

	/// <summary>
	/// Provides the interface for toolbox items.
	/// </summary>
	public interface IToolboxItem
	{
		/// <summary>
		/// Gets the tool id of this toolbox item item.
		/// </summary>
		string ToolId { get; }

		/// <summary>
		/// Gets the category that this toolbox item belongs to.
		/// </summary>
		string Category { get; }

		/// <summary>
		/// Gets the display name for this toolbox item.
		/// </summary>
		string DisplayName { get; }

		/// <summary>
		/// Gets the description for this toolbox item.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets the bitmap associated with this toolboz item.
		/// </summary>
		Bitmap Bitmap { get; }

		/// <summary>
		/// Locks this toolbox item for modification.
		/// </summary>
		void Lock();
	}
}
