/*
 * Defines a multi-line text area field for forms. When created, it sets a default height of 40 and
 * declares its stored column as a string with size TextAreaFieldSize (-1), not the 255 used by
 * single-line text fields. The designer HTML is a readonly, disabled four-row textarea.
 * Multiple-row forms get it bare, and single forms get it inside an absolutely positioned table.
 * The CSS class depends on whether the owning form is multiple.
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
	/// Represents the form text area field
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{7b9a1195-c69f-438e-8707-7269ce5a9956}",
		"txt")]	
	public class TextAreaField : TextField
	{
		/// <summary>
		/// Constant for the field size.
		/// </summary>
		protected const int TextAreaFieldSize = -1;

		/// <summary>
		/// A null Form means the field is not attached, and then the single-form class
		/// "FormTxtArea" is returned.
		/// </summary>
		internal override string DefaultCssClass
		{
			get
			{
				if (this.Form != null && this.Form.IsMultiple)
				{
					return "FormTxtAreaCont";
				}
				return "FormTxtArea";
			}
		}

		/// <summary>
		/// Invoked when the current instance of <see cref="TextAreaField"/> is created.
		/// </summary>
		protected override void OnCreated()
		{
			// The base chain runs first, so the height, type and size below replace its defaults.
			base.OnCreated();
			this.Style.Height = 40;
			base.DbFieldType = DbType.String;
			base.DbFieldSize = TextAreaFieldSize;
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
				// The multiple-row textarea has no inline size, so only its class and the
				// $fieldStyle$ token affect how it looks.
				html.AppendFormat(
					@"<textarea readonly disabled rows=""4"" id=""{0}"" name=""{0}"" class=""{1}""",
					this.Name,
					this.Style.ClassName);
				html.Append(@" $fieldStyle$ ></textarea>");
			}
			else
			{
				html.AppendFormat(
					@"<table $direction$ cellspacing=""4"" cellpadding=""0"" title=""textarea"" tag=""{0}"" id=""T{1}"" $customMethod$ valign=""top"" class=""FormTable"" style=""position:absolute;z-index:{2};top:{3}px;left:{4}px;""><tr><td>",
					this.Id,
					this.Name,
					this.Style.ZIndex,
					this.Style.Top,
					this.Style.Left);
				// Style sizes are written as pixels, so the default height of 40 set on creation
				// renders as height:40px.
				html.AppendFormat(
					@"<textarea readonly disabled  rows=""4"" style=""width:{0}px;height:{1}px;z-index:{2};"" id=""{3}"" name=""{3}"" class=""{4}""",
					this.Style.Width,
					this.Style.Height,
					this.Style.ZIndex,
					this.Name,
					this.Style.ClassName);
				html.Append(@" $fieldStyle$ ></textarea></td></tr></table>");
			}

			return this.DisplayFieldGeneralInformation(html.ToString(), isMultiple, isLtr);
		}
	}
}
