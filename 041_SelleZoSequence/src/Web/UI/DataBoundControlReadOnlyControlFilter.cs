using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Filters data-bound control including it content.
	/// </summary>
	internal class DataBoundControlReadOnlyControlFilter : ReadOnlyControlFilter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataBoundControlReadOnlyControlFilter"/> class.
		/// </summary>
		/// <param name="control">The control.</param>
		internal DataBoundControlReadOnlyControlFilter(DataBoundControl control)
			: base(control)
		{
		}

		/// <summary>
		/// Filters the control.
		/// </summary>
		public override void FilterControl()
		{
			// Only the direct children are passed on; whether deeper controls are reached depends
			// on the per-item filter.
			foreach (Control item in Control.Controls)
			{
				FilterControl(item);
			}
		}

		/// <summary>
		/// Determines whether the specified command name is edit command.
		/// </summary>
		/// <param name="commandName">The name of the command.</param>
		/// <returns><c>true</c> if the specified command name is edit command; otherwise, <c>false</c>.</returns>
		protected override bool IsEditCommand(string commandName)
		{
			// Command names are compared without regard to case, so "edit" and "EDIT" are both
			// treated as edit commands.
			return base.IsEditCommand(commandName)
				|| commandName.EqualsIgnoreCase("Delete")
				|| commandName.EqualsIgnoreCase("Edit")
				|| commandName.EqualsIgnoreCase("Insert")
				|| commandName.EqualsIgnoreCase("New")
				|| commandName.EqualsIgnoreCase("Update");
		}
	}
}
