using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Represents a converter that is used to convert the string identifier of a server control to a control instance.
	/// </summary>
	/// <typeparam name="T">The type of control which is to be validated.</typeparam>
	internal class ControlIDConverter<T> : ControlIDConverter
		where T : Control
	{
		/// <summary>
		/// Filters the control based on the specified type.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>
		///     <c>true</c> if the control is to be included in the validation results; otherwise <c>false</c>.
		/// </returns>
		protected override bool FilterControl(Control control)
		{
			// Offers only IDs of controls of type T or a type derived from it.
			return control is T;
		}
	}
}
