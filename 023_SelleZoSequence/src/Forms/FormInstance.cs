using System;
using System.Globalization;
using System.Runtime.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// The values entered in a form: one row for a single form, any number for a multiple form.
	/// Values given as text are read in the instance's culture.
	/// </summary>
	[Serializable]
	public class FormInstance : ISerializable
	{
		private readonly Form form;
		private readonly CultureInfo culture;
		private readonly FormInstanceRowCollection rows;

		public FormInstance(Form form)
			: this(form, null)
		{
		}

		/// <summary>
		/// A null culture means the current culture.
		/// </summary>
		public FormInstance(Form form, CultureInfo culture)
		{
			Guard.ArgumentNotNull("form", form);
			this.form = form;
			this.culture = culture ?? CultureInfo.CurrentCulture;
			this.rows = new FormInstanceRowCollection(this);
		}

		protected FormInstance(SerializationInfo info, StreamingContext context)
		{
			form = (Form)info.GetValue("Form", typeof(Form));
			culture = CultureInfo.GetCultureInfo(info.GetString("Culture"));
			rows = new FormInstanceRowCollection(this);
			foreach (FormInstanceRow row in (FormInstanceRow[])info.GetValue("Rows", typeof(FormInstanceRow[])))
			{
				row.SetOwner(this);
				rows.Add(row);
			}
		}

		public Form Form => form;

		public CultureInfo Culture => culture;

		public FormInstanceRowCollection Rows => rows;

		/// <summary>
		/// Creates a row with a field instance per input field and adds it; a single form keeps
		/// only its first row.
		/// </summary>
		public FormInstanceRow NewRow()
		{
			var row = new FormInstanceRow(this);
			rows.Add(row);
			return row;
		}

		/// <summary>
		/// Checks every field value of every row against the field's validation rules.
		/// </summary>
		public FormInstanceValidationResult Validate()
		{
			var errors = new FormInstanceValidationErrorCollection();
			foreach (FormInstanceRow row in rows)
				row.Validate(errors);
			return new FormInstanceValidationResult(errors);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			var list = new FormInstanceRow[rows.Count];
			rows.CopyTo(list, 0);
			info.AddValue("Form", form);
			info.AddValue("Culture", culture.Name);
			info.AddValue("Rows", list);
		}
	}
}
