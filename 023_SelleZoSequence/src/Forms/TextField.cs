namespace SelleZo.Sequence.Forms
{
	using System;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.ProcessModel.ComponentModel;

	/// <summary>
	/// Represents the form text <see cref="InputField"/>.
	/// </summary>
	[Serializable]
	public abstract class TextField : InputField
	{
		/// <summary>
		/// Constant for the field size.
		/// </summary>
		protected const int TextFieldSize = 255;

		internal override string DefaultCssClass
		{
			get
			{
				// Form may be null for a detached field, and in that case the single-form class is
				// used.
				if (this.Form != null && this.Form.IsMultiple)
				{
					return "FormTxtCont";
				}
				return "FormTxt";
			}
		}
	
		/// <summary> 
		/// Gets or sets a <see cref="System.Boolean"/> value indicating whether the field to allow more than one line.
		/// </summary>
		public bool IsMultiline
		{
			get { return Get<bool>("IsMultiline"); }
			set { Set("IsMultiline", value); }
		}
	}
}
