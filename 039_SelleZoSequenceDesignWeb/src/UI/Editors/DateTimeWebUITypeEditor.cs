/*
 * Edits DateTime properties with an auto-posting text box that fills the cell and shows the
 * current culture's expected pattern as a watermark. Binding writes the value with fractional
 * seconds included. A text change parses the entry and writes it back, or resets the property to
 * its type's default when the box is cleared.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;


namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class DateTimeWebUITypeEditor : WebUITypeEditor
	{
		#region CreateValueControl
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new DateTimePropertyGridItem(context);
		}
		#endregion CreateValueControl

		#region DateTimePropertyGridItem class
		class DateTimePropertyGridItem : PropertyGridItem
		{
			/// <summary>
			/// Created in CreateEditControl, and both BindProperty and OnTextChanged depend on it.
			/// </summary>
			RadTextBox input;

			internal DateTimePropertyGridItem(ITypeDescriptorContext context)
				: base(context)
			{
			}

			private string DateFormat
			{
				get
				{
					string shortDateFormat = ShortDateFormat;
					// The F specifiers append up to seven fractional-second digits after the long
					// time pattern. When the fraction is zero, they omit both the digits and the
					// point, so whole-second values match the watermark pattern.
					return shortDateFormat + ".FFFFFFF";
				}
			}

			private string ShortDateFormat
			{
				get
				{
					DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
					return format.ShortDatePattern + " " + format.LongTimePattern;
				}
			}

			protected override void CreateEditControl(System.Web.UI.Control container)
			{
				string name = this.PropertyDescriptor.Name;

				this.input = new RadTextBox();
				container.Controls.Add(this.input);
				this.input.ID = "ptb" + name;
				this.input.EmptyMessage = ShortDateFormat;
				this.input.AutoPostBack = true;
				this.input.CssClass = "pgTextBoxItem";
				this.input.Width = System.Web.UI.WebControls.Unit.Percentage(100);
				this.input.BorderStyle = System.Web.UI.WebControls.BorderStyle.None;
				this.input.TextChanged += new EventHandler(this.OnTextChanged);
				this.RegisterAsyncPostBackControl(this.input);
			}

			protected override void BindProperty()
			{
				if (this.input != null)
				{
					object value = GetValue();
					if (value != null)
					{
						DateTime date = (DateTime)value;
						// DateTime's default (MinValue), like null, leaves the box empty so the
						// watermark shows instead.
						if (date != default(DateTime))
						{
							this.input.Text = date.ToString(this.DateFormat);
						}
					}
				}
			}

			protected virtual void OnTextChanged(object sender, EventArgs e)
			{
				string text = this.input.Text;
				if (string.IsNullOrEmpty(text))
				{
					// A cleared box resets the property to TypeUtil's default for its declared
					// type rather than keeping the old value.
					SetValue(TypeUtil.GetDefaultValue(this.PropertyDescriptor.PropertyType));
				}
				else
				{
					// A null provider means the current culture, matching the display format. Text
					// it cannot read makes DateTime.Parse throw FormatException out of the
					// handler.
					SetValue(DateTime.Parse(text, null));
				}
			}
		}
		#endregion DateTimePropertyGridItem class
	}
}
