using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
	/// <summary>
	/// Provides the interface for extending the the <see cref="LinkButtonGrid.ItemDataBound"/> event handler.
	/// </summary>
	public interface IItemDataBoundHandlerExtender
	{
		/// <summary>
		/// This method is to be called by the implementing the interface.
		/// </summary>
		/// <param name="sender">Parameter sent to the <see cref="LinkButtonGrid.ItemDataBound"/> event handler.</param>
		/// <param name="e">Parameter sent to the <see cref="LinkButtonGrid.ItemDataBound"/> event handler.</param>
		void OnItemDataBound(object sender, GridItemEventArgs e);
	}
}
