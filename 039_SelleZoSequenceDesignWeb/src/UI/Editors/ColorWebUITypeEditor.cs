/*
 * Edits Color properties in the web property grid as a text box plus a colour-picker dialog
 * button, with a swatch of the current colour drawn just before the button. Values are shown
 * through the property's WebColorConverter when it has one, and as hexadecimal ARGB otherwise.
 * Typed text is parsed back as hex first and as a colour name second. The picker is configured
 * only when the property is writable.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Common.Pages;
using SelleZo.Sequence.Design.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class ColorWebUITypeEditor : WebUITypeEditor
	{
		#region CreateValueControl
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new ColorPropertyGridWindowOpenItem(context);
		}

		class ColorPropertyGridWindowOpenItem : PropertyGridShowModalDialogItem
		{
			/// <summary>
			/// The picker button is created only when the whole grid is editable, not per property.
			/// </summary>
			protected override bool CreateButton
			{
				get
				{
					return !IsGridReadOnly;
				}
			}

			public ColorPropertyGridWindowOpenItem(ITypeDescriptorContext context)
				: base(context)
			{
			}

			public override void RenderControl(HtmlTextWriter writer)
			{
				TextBox textBox = Value as TextBox;
				if (textBox != null)
				{
					textBox.ReadOnly = IsGridReadOnly;
					textBox.MaxLength = 50;
				}

				base.RenderControl(writer);
			}

			protected override void OnPreRender(System.EventArgs e)
			{
				if (!IsPropertyReadOnly)
				{
					// The picker is pointed at the value control's client ID, and its postback is
					// left uncancelled so the picked value is posted with the page.
					ColorPickerOptions options = new ColorPickerOptions(this);
					Options = options;
					options.CancelPostBack = false;
					options.ClientValueControl = Value?.ClientID;
				}

				base.OnPreRender(e);
			}

			protected override void BindProperty()
			{
				base.BindProperty();

				TextBox textBox = Value as TextBox;
				if (textBox != null)
				{
					// Runs after base binding so that it picks up the freshly bound text.
					textBox.ToolTip = textBox.Text;
				}
			}

			protected override string GetValueText()
			{
				Color value = (Color)GetValue();
				WebColorConverter converter = Converter as WebColorConverter;
				if (converter != null)
				{
					return converter.ConvertToInvariantString(value);
				}
				else if (value != Color.Empty)
				{
					return value.ToArgb().ToString("X");
				}
				else
				{
					return String.Empty;
				}
			}

			protected override void SetValue(object value)
			{
				if (IsReadOnly)
					return;

				if (value is String && value != null)
				{
					string stringValue = (string)value;
					if (string.IsNullOrEmpty(stringValue))
					{
						value = Color.Empty;
					}
					else
					{
						int color;
						// Hex is tried first, so FFFF0000 becomes -65536 and then opaque red.
						// Six-digit text such as FF0000 parses as 0x00FF0000, which has alpha zero
						// and gives a fully transparent colour.
						if (Int32.TryParse(stringValue, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out color))
						{
							value = Color.FromArgb(color);
						}
						else
						{
							try
							{
								// Assume this is a color constant
								value = new WebColorConverter().ConvertFromInvariantString(stringValue);
							}
							catch
							{
								throw new InvalidOperationException("The value specified for the color is invalid.");
							}
						}
					}
				}

				base.SetValue(value);
			}

			protected override void RenderOpenWindowButton(HtmlTextWriter writer)
			{
				// ColorTranslator.ToHtml gives a known colour name or #RRGGBB, and an empty string
				// for Color.Empty.
				Color value = (Color)GetValue();
				writer.Write("<td style=\"width: 18px;text-align: center;\">");
				writer.Write("<div class=\"colorDisplay\" style=\"background-color: " + ColorTranslator.ToHtml(value) + ";\">&#160;</div>");
				writer.Write("</td>");

				base.RenderOpenWindowButton(writer);
			}
		}
		#endregion
	}
}
