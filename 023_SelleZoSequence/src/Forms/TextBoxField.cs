/*
 * Defines a single-line text box field for forms. When created, it declares its stored column as a
 * string of size 255, and for the designer it builds a readonly, disabled input. Multiple-row
 * forms get a bare input, and single forms get the input inside an absolutely positioned table.
 * Both pass their markup, with its $...$ tokens, to DisplayFieldGeneralInformation.
 */
namespace SelleZo.Sequence.Forms
{
	using System;
	using System.Data;
	using System.Text;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.ProcessModel.ComponentModel;

	/// <summary>
	/// Represents the form text field.
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{ec795568-e5f8-439d-b737-bfd38b6c2c6f}",
		"txt")]	
	public class TextBoxField : TextField
	{
		/// <summary>
		/// Invoked when the current instance of <see cref="TextBoxField"/> is created.
		/// </summary>
		protected override void OnCreated()
		{
			base.OnCreated();
			// The base chain runs first, so the string type and size 255 set here replace its
			// defaults.
			base.DbFieldType = DbType.String;
			base.DbFieldSize = 255;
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
					@"<input readonly disabled id=""{0}"" class=""{1}""",
					this.Name,
					this.Style.ClassName);
				// The name attribute is added in this second call, together with the $fieldStyle$
				// token, before the tag is closed.
				html.AppendFormat(@" name=""{0}"" $fieldStyle$ >", this.Name);
			}
			else
			{
				// Only position and z-index go on the outer table; width and height are applied to
				// the inner input below.
				html.AppendFormat(
					@"<table $direction$ cellspacing=""4"" cellpadding=""0"" title=""text"" tag=""{0}"" id=""T{1}"" $customMethod$ valign=""top"" class=""FormTable"" style=""position:absolute;z-index:{2};top:{3}px;left:{4}px;"" ><tr><td>",
					this.Id,
					this.Name,
					this.Style.ZIndex,
					this.Style.Top,
					this.Style.Left);
				html.AppendFormat(
					@"<input readonly disabled style=""width:{0}px;height:{1}px;z-index:{2}"" id=""{3}"" name=""{3}"" class=""{4}""",
					this.Style.Width,
					this.Style.Height,
					this.Style.ZIndex,
					this.Name,
					this.Style.ClassName);
				html.Append(@" $fieldStyle$ ></td></tr></table>");
			}

			return this.DisplayFieldGeneralInformation(html.ToString(), isMultiple, isLtr);
		}
	}
}
