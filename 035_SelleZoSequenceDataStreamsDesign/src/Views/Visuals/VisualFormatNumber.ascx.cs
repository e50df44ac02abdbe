/*
 * Edits the format of a number visual, with a basic mode (prefix, suffix, font weight) and an
 * advanced mode chosen by a toggle button. On first load the formatter's values are copied into
 * FormatterState and into the controls. After that, each control's change handler writes its value
 * into FormatterState. Format builds a JSON preview from that state. SaveTo copies the state back
 * to the formatter, and only when the page is valid.
 */
#region

using Newtonsoft.Json.Linq;
using SelleZo.Rad.Web.UI;
using System;
using System.Net;
using System.Web.UI.WebControls;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualFormatNumber : VisualFormatEditorBase
	{
		protected Panel BasicFormatterPanel;
		protected RadCheckBox AddValuePrefixCheckbox;
		protected TextBox AddValuePrefixTextBox;
		protected RadCheckBox AddValueSuffixCheckbox;
		protected TextBox AddValueSuffixTextBox;
		protected RadComboBox FontWeightComboBox;

		protected Panel AdvancedFormatterPanel;
		protected VisualFormatAdvanced AdvancedFormatControl;

		protected Panel FormatOptionsPanel;
		protected LinkButton OptionsTypeButton;
		protected VisualPreviewView VisualPreview;

		protected override void OnPreRender(EventArgs e)
		{
			// Only one panel is visible at a time. The button is labelled with the mode the user
			// would switch to.
			BasicFormatterPanel.Visible = !AdvancedOptions;
			AdvancedFormatterPanel.Visible = AdvancedOptions;

			OptionsTypeButton.Text = AdvancedOptions ?
				"Basic Options" :
				"Advanced Options";

			base.OnPreRender(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// This block runs only while Initialized is false, and it sets Initialized at its end.
			// Later loads therefore leave the state and controls as they are.
			if (!Initialized)
			{
				FormatterState.Set("UseAddValuePrefix", Formatter.UseAddValuePrefix);
				// The prefix is kept in state in encoded form. The text box gets the decoded text,
				// and SaveTo decodes the value again before it is stored.
				FormatterState.Set("AddValuePrefix", Formatter.AddValuePrefix, VisualEditorExtensions.EncodeType.HtmlEncode);

				FormatterState.Set("UseAddValueSuffix", Formatter.UseAddValueSuffix);
				FormatterState.Set("AddValueSuffix", Formatter.AddValueSuffix, VisualEditorExtensions.EncodeType.HtmlEncode);

				FormatterState.Set("FontWeight", Formatter.FontWeight);

				FormatterState.Set("AdvancedFormat", Formatter.AdvancedFormat);

				this.AddValuePrefixCheckbox.Checked = Formatter.UseAddValuePrefix;
				this.AddValuePrefixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValuePrefix);
				this.AddValuePrefixTextBox.Enabled = Formatter.UseAddValuePrefix;

				this.AddValueSuffixCheckbox.Checked = Formatter.UseAddValueSuffix;
				this.AddValueSuffixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValueSuffix);
				this.AddValueSuffixTextBox.Enabled = Formatter.UseAddValueSuffix;

				this.FontWeightComboBox.SelectedValue = Formatter.FontWeight;

				Initialized = true;
			}

			base.OnLoad(e);
		}

		protected void OnOptionsTypeButtonClicked(object sender, EventArgs e)
		{
			AdvancedOptions = !AdvancedOptions;
		}

		public override void SaveTo(Visual visual)
		{
			// If validation fails, the formatter is left unchanged.
			if (!Page.IsValid)
				return;

			Formatter.UseAddValuePrefix = FormatterState["UseAddValuePrefix"];
			Formatter.AddValuePrefix = WebUtility.HtmlDecode(FormatterState["AddValuePrefix"]);

			Formatter.UseAddValueSuffix = FormatterState["UseAddValueSuffix"];
			Formatter.AddValueSuffix = WebUtility.HtmlDecode(FormatterState["AddValueSuffix"]);

			Formatter.FontWeight = FormatterState["FontWeight"];
			Formatter.AdvancedFormat = FormatterState["AdvancedFormat"];
		}

		protected void OnAddValuePrefixCheckboxCheckedChanged(object sender, EventArgs e)
		{
			var checkbox = (RadCheckBox)sender;

			FormatterState.Set("UseAddValuePrefix", checkbox.Checked);

			// Checked is nullable, and a null value counts as unchecked, which disables the text
			// box.
			this.AddValuePrefixTextBox.Enabled = checkbox.Checked.HasValue && checkbox.Checked.Value;
		}

		protected void OnAddValuePrefixTextBoxTextChanged(object sender, EventArgs e)
		{
			FormatterState.Set("AddValuePrefix", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
		}

		protected void OnAddValueSuffixCheckboxCheckedChanged(object sender, EventArgs e)
		{
			var checkbox = (RadCheckBox)sender;

			FormatterState.Set("UseAddValueSuffix", checkbox.Checked);

			this.AddValueSuffixTextBox.Enabled = checkbox.Checked.HasValue && checkbox.Checked.Value;
		}

		protected void OnAddValueSuffixTextBoxTextChanged(object sender, EventArgs e)
		{
			FormatterState.Set("AddValueSuffix", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
		}

		protected void OnFontWeightComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			// The value of the selected item is stored, not its index.
			FormatterState.Set("FontWeight", e.Value);
		}

		protected override string Format
		{
			get
			{
				// The prefix is used only when its flag is on; otherwise it is empty. The stored,
				// still encoded, text goes into the format here. For example, prefix "$" with the
				// flag on and the suffix flag off gives the format "${0}".
				string addValuePrefix = FormatterState["UseAddValuePrefix"] ?
					FormatterState["AddValuePrefix"] :
					string.Empty;

				string addValueSuffix = FormatterState["UseAddValueSuffix"] ?
					FormatterState["AddValueSuffix"] :
					string.Empty;

				// This builds {"value":{"css":{"font-weight":W},"format":"prefix{0}suffix"}},
				// where {0} is left in place for the number. MergeAdvancedFormat then combines it
				// with the advanced format.
				var jso = new JObject(new JProperty("value", new JObject(new JProperty("css", new JObject(new JProperty("font-weight", FormatterState["FontWeight"]))), new JProperty("format", addValuePrefix + "{0}" + addValueSuffix))));
				jso = MergeAdvancedFormat(jso);

				return jso.ToString();
			}
		}

		private NumberFormatter Formatter
		{
			get
			{
				return (NumberFormatter)((IVisualComponent)Component).Formatter;
			}
		}
	}
}
