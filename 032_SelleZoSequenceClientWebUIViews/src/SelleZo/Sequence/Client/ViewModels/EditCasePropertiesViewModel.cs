using System;
using System.Collections.Generic;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the case properties view: the properties to edit, a custom form to edit them
	/// in (none: a control for each property), the texts of the dialog, and the time zone dates are
	/// entered in.
	/// </summary>
	public class EditCasePropertiesViewModel : ViewModel<IEditCasePropertiesUIView>
	{
		public EditCasePropertiesViewModel(IEditCasePropertiesUIView view, IEnumerable<CaseProperty> properties)
			: base(view)
		{
			Properties = properties;
		}

		public IEnumerable<CaseProperty> Properties { get; set; }

		public Guid SolutionId { get; set; }

		/// <summary>
		/// The form that edits the properties instead of the generated controls; null for none.
		/// </summary>
		public IFormViewTemplate CustomFormView { get; set; }

		/// <summary>
		/// Several cases are edited at once: a property left as it is keeps each case's value.
		/// </summary>
		public bool IsMultipleSelection { get; set; }

		public string MultipleSelectionNotificationText { get; set; }

		/// <summary>
		/// The time zone the user enters dates in; null when dates go out as entered.
		/// </summary>
		public EntityTimeZoneInfo TimeZoneInfo { get; set; }

		public string WindowTitle { get; set; }

		public string SubmitButtonText { get; set; }

		public string SubmitButtonTooltip { get; set; }

		public string CancelButtonText { get; set; }

		public string CancelButtonTooltip { get; set; }
	}
}
