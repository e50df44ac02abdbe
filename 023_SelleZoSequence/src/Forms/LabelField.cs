namespace SelleZo.Sequence.Forms
{
	using System;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Logging;

	/// <summary>
	/// Represents the field that can be used to display information on a <see cref="Form"/>.
	/// </summary>
	[Serializable]
	public abstract class LabelField : FormField
	{
		#region Properties

		/// <summary>
		/// Gets or sets a text to be displayed in <see cref="Form"/>
		/// </summary>
		public string Text
		{
			// Shown text for labels; subclasses such as RectangleField store html in it.
			get { return Get<string>("Text"); }
			set { Set("Text", value); }
		}

		#endregion
	}
}
