using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Represents a converter that is used to convert the string identifier of a server control to a control instance of BoundControl type.
	/// </summary>
	internal sealed class BoundControlTargetControlIDConverter : ControlIDConverter
	{
		/// <summary>
		/// Returns a collection of standard values that are applicable to the the current context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <returns>
		/// A <see cref="StandardValuesCollection"/> that contains the standard values that are valid in the current context.
		/// </returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StandardValuesCollection original = base.GetStandardValues(context);
			if (original != null)
			{
				ArrayList values = new ArrayList(original);
				// The empty entry comes first so that the target can be cleared from the list of
				// offered IDs.
				values.Insert(0, "");
				original = new StandardValuesCollection(values);
			}

			return original;
		}

		/// <summary>
		/// Filters the control based on the specified type.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>
		///     <c>true</c> if the control is to be included in the validation results; otherwise <c>false</c>.
		/// </returns>
		protected override bool FilterControl(Control control)
		{
			// Only controls for which a bound control adapter can be created are offered.
			return BoundControl.IsApplicable(control);
		}
	}
}
