using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents an instance of subform input field within <see cref="FormInstance"/>.
	/// </summary>
	[Serializable]
	public class SubformFieldInstance : InputFieldInstance
	{
		/// <summary>
		/// The subform keeps its own data; this field writes no columns of its own.
		/// </summary>
		private FormInstance subformInstance;

		/// <summary>
		/// Creates a subform input field instance for the specified field.
		/// </summary>
		/// <param name="field">An input field.</param>
		public SubformFieldInstance(SubformField field)
			: base(field)
		{
		}

		/// <summary>
		/// Gets or sets the subform for the input field instance of this field.
		/// </summary>
		public FormInstance SubformInstance
		{
			get { return this.subformInstance; }
			set { this.subformInstance = value; }
		}

		/// <summary>
		/// Creates a form instance for this field.
		/// </summary>
		/// <returns>An instance of the specified form.</returns>
		public FormInstance CreateFormInstance()
		{
			// Returns a new, unattached instance each time and does not store it in
			// SubformInstance.
			return new SubformInstance((SubformField)this.Field);
		}

		/// <summary>
		/// Deliberately empty: a subform field adds nothing to the parent row's columns.
		/// </summary>
		protected override void Save(IDictionary<string, object> items)
		{
		}

		/// <summary>
		/// Deliberately empty: no default is applied to a subform field.
		/// </summary>
		protected override void SetDefaultValues(IFormDefaultValueProvider provider)
		{
		}

	}
}
