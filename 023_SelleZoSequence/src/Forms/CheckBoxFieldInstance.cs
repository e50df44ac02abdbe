using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms {
	[Serializable]
	public sealed class CheckBoxFieldInstance : InputFieldInstance {

		#region Constructors

		public CheckBoxFieldInstance(CheckBoxField field)
			: base(field) {
		}

		#endregion

		#region Methods

		protected override void Load(IDictionary<string, object> items) {

			InputField inputField = Field as InputField;
			if (inputField == null)
				return;

			object value;
			// check if the value exists in the Item
			if (items.TryGetValue(inputField.DbFieldName, out value)) {
				bool isChecked = false;

				// Let's convert and store result which is bool
				if (value == null) {
					isChecked = false;
				}
				else if (value is bool) {
					isChecked = (bool)value;
				}
				else if (value is string) {
					// Any non-empty string counts as checked, including "false"; values of other
					// types load as false.
					isChecked = !string.IsNullOrEmpty(value.ToString());
				}

				this.Value = isChecked;
			}
		}

		protected override void Save(IDictionary<string, object> items) {
			bool isChecked = false;
			object value = Value;

			// Convert value to boolean value
			// we suportt null, string types or boolean
			if (value == null || value is string || value is bool) {
				InputField inputField = Field as InputField;

				if (value is string)
				{
					isChecked = !string.IsNullOrEmpty((string) value);
				}
				else if (value is bool)
				{
					isChecked = (bool) value;
				}

				items[inputField.DbFieldName] = isChecked;
			}
			else
			{
				base.Save(items);
			}
		}

		#endregion
	}
}
