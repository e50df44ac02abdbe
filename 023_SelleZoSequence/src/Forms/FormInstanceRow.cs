using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// One row of a form instance: one field instance per input field of the form, in field order,
	/// the action the data source applies to it and the key of the stored row.
	/// </summary>
	[Serializable]
	public sealed class FormInstanceRow : IEnumerable<InputFieldInstance>
	{
		[NonSerialized]
		private FormInstance owner;
		private readonly List<InputFieldInstance> fields = new List<InputFieldInstance>();

		internal FormInstanceRow(FormInstance owner)
		{
			this.owner = owner;
			foreach (IInputField field in owner.Form.Fields.OfType<IInputField>())
			{
				InputFieldInstance instance = field.CreateInstance();
				instance.SetOwner(this);
				fields.Add(instance);
			}
		}

		public FormInstance Owner => owner;

		public CultureInfo Culture => owner.Culture;

		public FormInstanceRowActionType ActionType { get; set; }

		public DataKey UniqueDataKey { get; set; }

		public InputFieldInstance this[int index] => fields[index];

		/// <summary>
		/// Field names are compared ignoring case; an unknown name gives null.
		/// </summary>
		public InputFieldInstance this[string name] => fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

		public InputFieldInstance this[Guid id] => fields.FirstOrDefault(f => f.Field.Id == id);

		public InputFieldInstance this[IInputField field] => this[field.Id];

		internal FormField GetField(string name)
		{
			return owner.Form.Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Loads the values found in the dictionary (by column name); fields without a column there
		/// keep their values.
		/// </summary>
		public void Load(IDictionary<string, object> items)
		{
			foreach (InputFieldInstance field in fields)
				field.LoadInternal(items);
		}

		public void SetDefaultValues(IFormDefaultValueProvider provider)
		{
			foreach (InputFieldInstance field in fields)
				field.SetDefaultValuesInternal(provider);
		}

		internal void Validate(FormInstanceValidationErrorCollection errors)
		{
			foreach (InputFieldInstance field in fields)
				field.ValidateInternal(errors);
		}

		internal void SetOwner(FormInstance owner)
		{
			this.owner = owner;
			foreach (InputFieldInstance field in fields)
				field.SetOwner(this);
		}

		public IEnumerator<InputFieldInstance> GetEnumerator() => fields.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
