namespace SelleZo.Sequence.Forms
{
	using System;
	using System.Text;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.ProcessModel.ComponentModel;

	/// <summary>
	/// Represents the custom label field <see cref="LabelControlField"/> that can be used to display information on a <see cref="Form"/>.
	/// It cannot be used as a control to do linkages (as the regular <see cref="LabelField"/>) nor as an input for data collection. 
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{0b852f18-44b9-4378-b5fb-2bdcd912bcb7}",
		"lbl")]	
	public class LabelControlField : LabelField
	{
		internal override string DefaultCssClass
		{
			get
			{
				// Custom labels always use this class and, unlike text fields, do not switch class
				// for multiple forms.
				return "FormCustomLabel";
			}
		}		

		/// <summary>
		/// Returns the design mode html
		/// </summary>
		/// <param name="isMultiple"></param>
		/// <param name="isLtr"></param>
		/// <returns></returns>
		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder html = new StringBuilder();

			if (isMultiple)
			{
				// In a multiple form the label is a bare div, and the $...$ tokens are left for
				// DisplayFieldGeneralInformation to fill.
				html.AppendFormat(
					@"<div $fieldStyle$ id=""{0}"">$fieldValue$</div>",
					this.Name);
			}
			else
			{
				// The table is 12 wider than the inner cell, e.g. Width 100 gives 112, which
				// leaves room for the cellspacing of 5 on each side. Width, top and left are
				// written without a unit here.
				html.AppendFormat(
					@"<table cellspacing=""5"" cellpadding=""0"" title=""label"" tag=""{0}"" id=""T{1}"" $customMethod$ valign=""top"" class=""FormCustomLabel"" style=""position:absolute;width:{2};z-index:{3};top:{4};left:{5};"">",
					this.Id,
					this.Name,
					this.Style.Width + 12,
					this.Style.ZIndex,
					this.Style.Top,
					this.Style.Left);
				// The cell id is built from ZIndex ({2}), not from Name; Name is passed but not
				// used by this format.
				html.AppendFormat(
					@"<tr><td style=""width:{0}px;height:{1}px;z-index:{2};"" id=""TL{2}"" $customStyle$>$fieldValue$</td></tr></table>",
					this.Style.Width,
					this.Style.Height,
					this.Style.ZIndex,
					this.Name);
			}

			return this.DisplayFieldGeneralInformation(html.ToString(), isMultiple, isLtr);
		}
	}
}
