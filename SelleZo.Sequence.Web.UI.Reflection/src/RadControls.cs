using System.Reflection;
using SelleZo.Sequence.Web.UI;

[assembly: AssemblyVersion("8.0.0.0")]

// The reflected types of the web control library's controls: for a control type N.C, 041's
// ControlReflection looks up N.Reflection.C here (walking the control's base classes), and the
// BindableControlAdapter attribute of the type found names the adapter that binds the control
// (part 081, assembly SelleZo.Sequence.Web.UI.RadControls.v8). A control with no type here is
// bound by the general adapters (text, check box, list, button).
namespace SelleZo.Rad.Web.UI.Reflection
{
	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadNumericTextBoxAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadNumericTextBox { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadDateInputAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadDateInput { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadRatingAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadRating { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadDatePickerAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadDatePicker { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadTimePickerAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadTimePicker { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadCheckBoxAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadCheckBox { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadButtonAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadButton { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadComboBoxAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadComboBox { }

	[BindableControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadListBoxAdapter, SelleZo.Sequence.Web.UI.RadControls.v8")]
	public sealed class RadListBox { }
}
