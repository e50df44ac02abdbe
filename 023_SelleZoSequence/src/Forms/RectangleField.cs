/*
 * Defines a rectangle form field built on the label field. When created, its Text is an HTML div
 * with a 1px black border, and the designer HTML wraps the $fieldValue$ token in a div for
 * multiple-row forms or in a positioned table for single forms.
 */
namespace SelleZo.Sequence.Forms
{
	using System;
	using System.Text;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.ProcessModel.ComponentModel;

	/// <summary>
	/// Represents a form rectangle field
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{6fc075e4-3a70-4266-8520-336635c8d95e}",
		"rect")]	
	public class RectangleField : LabelField
	{
		/// <summary>
		/// On Created.
		/// </summary>
		protected override void OnCreated()
		{
			base.OnCreated();
			// Text holds raw HTML, and height:100% lets the bordered div fill the height of the
			// cell that shows it.
			this.Text = @"<div zindex=""0"" style=""border:1px solid black;height:100%;""></div>";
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
				html.AppendFormat(
					@"<div $fieldStyle$ id=""{0}"">$fieldValue$</div>",
					this.Name);
			}
			else
			{
				// The outer table is made 12 pixels wider than the field, so for example
				// Style.Width 200 produces width:212px.
				html.AppendFormat(
					@"<table cellspacing=""5"" cellpadding=""0"" title=""rectangle"" tag=""{0}"" id=""T{1}"" $customMethod$ valign=""top"" class=""FormCustomLabel"" style=""position:absolute;width:{2}px;z-index:{3};top:{4}px;left:{5}px;"">",
					this.Id,
					this.Name,
					this.Style.Width + 12,
					this.Style.ZIndex,
					this.Style.Top,
					this.Style.Left);
				// The cell id is "TL" followed by the field Name.
				html.AppendFormat(
					@"<tr><td style=""width:{0}px;height:{1};z-index:{2};"" id=""TL{3}"" $customStyle$>$fieldValue$</td></tr></table>",
					this.Style.Width,
					this.Style.Height,
					this.Style.ZIndex,
					this.Name);
			}

			return this.DisplayFieldGeneralInformation(html.ToString(), isMultiple, isLtr);
		}
	}
}
