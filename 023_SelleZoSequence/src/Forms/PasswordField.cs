/*
 * Defines a password input field for forms: when created it declares its stored column as a string
 * of size 255, and for the form designer it builds HTML for a password input. Multiple-row forms
 * get a bare input, while single forms get the input inside an absolutely positioned table. Both
 * branches keep $...$ tokens such as $fieldStyle$ in the markup and hand the result to
 * DisplayFieldGeneralInformation.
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
	/// Represents the form password field.
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{b7361b2e-498f-40a9-81f3-e46812b25eeb}",
		"pass")]	
	public class PasswordField : TextField
	{
		internal override string DefaultCssClass
		{
			get
			{
				// A field not yet attached to a form has a null Form, so it falls through to the
				// single-form class.
				if (this.Form != null && this.Form.IsMultiple)
				{
					return "FormPasswordCont";
				}
				return "FormPassword";
			}
		}

		/// <summary>
		/// Invoked when the current instance of <see cref="PasswordField"/> is created.
		/// </summary>
		protected override void OnCreated()
		{
			// The base chain runs first, so the type and size set here replace anything it
			// assigned.
			base.OnCreated();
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
					@"<input type=""password"" id=""{0}"" name=""{0}"" class=""{1}""",
					this.Name,
					this.Style.ClassName);
				html.Append(@" $fieldStyle$ >");
			}
			else
			{
				// In single-form layout, Style.Top and Style.Left position the outer table in
				// pixels, while width and height go on the inner input.
				html.AppendFormat(
					@"<table $direction$ cellspacing=""4"" cellpadding=""0"" title=""password"" tag=""{0}"" id=""T{1}"" $customMethod$ valign=""top"" class=""FormTable"" style=""position:absolute;z-index:{2};top:{3}px;left:{4}px;""><tr><td>",
					this.Id,
					this.Name,
					this.Style.ZIndex,
					this.Style.Top,
					this.Style.Left);
				// The preview input is readonly and disabled here, unlike the multiple-row input
				// above.
				html.AppendFormat(
					@"<input  readonly  disabled type=""password"" style=""width:{0}px;height:{1}px;z-index:{2};"" id=""{3}"" name=""{3}"" class=""{4}""",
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
