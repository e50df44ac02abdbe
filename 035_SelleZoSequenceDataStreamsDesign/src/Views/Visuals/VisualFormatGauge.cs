/*
 * Edits the display settings of a gauge visual in a web form. On the first load, OnLoad copies the
 * gauge formatter's settings into FormatterState and the controls. After that, the checkbox and
 * text box change handlers update FormatterState rather than the formatter itself. The Format
 * property builds a JSON "chart" object from that state and merges in the advanced format. SaveTo
 * writes the state back to the formatter, but only when the page is valid. A link button switches
 * between the basic and advanced panels, and OnPreRender applies the switch.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    using System;
    using System.Net;
    using System.Web.UI.WebControls;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.DataStreams.Visuals;
    using static SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualEditorExtensions;

    public class VisualFormatGauge : VisualFormatEditorBase
    {
        protected Panel BasicFormatterPanel;
        protected RadCheckBox AddValuePrefixCheckbox;
        protected TextBox AddValuePrefixTextBox;
        protected RadCheckBox AddValueSuffixCheckbox;
        protected TextBox AddValueSuffixTextBox;
        protected RadCheckBox ShowValueCheckBox;
        protected RadCheckBox ShowTickValueCheckbox;

        protected Panel AdvancedFormatterPanel;
        protected VisualFormatAdvanced AdvancedFormatControl;

        protected Panel FormatOptionsPanel;

        protected LinkButton OptionsTypeButton;

        protected VisualPreviewView VisualPreview;

        /// <summary>
        /// Runs after the click handlers in the page lifecycle, so a toggle takes effect on the
        /// same request. Exactly one of the two panels is visible.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            BasicFormatterPanel.Visible = !AdvancedOptions;
            AdvancedFormatterPanel.Visible = AdvancedOptions;
            OptionsTypeButton.Text = AdvancedOptions ? "Basic Options" : "Advanced Options";
            base.OnPreRender(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Seeds state and controls only once, so later loads do not overwrite edits already
            // held in FormatterState.
            if (!Initialized)
            {
                var formatter = (GaugeFormatter)Component.Formatter;

                FormatterState.Set<string, object>("ShowValue", Formatter.ShowValue);
                FormatterState.Set<string, object>("ShowTickValues", Formatter.ShowTickValues);
                FormatterState.Set<string, object>("UseAddValuePrefix", Formatter.UseAddValuePrefix);
                // Prefix and suffix are kept HTML-encoded in state, while the text boxes show the
                // decoded text.
                FormatterState.Set("AddValuePrefix", Formatter.AddValuePrefix, EncodeType.HtmlEncode);
                FormatterState.Set<string, object>("UseAddValueSuffix", Formatter.UseAddValueSuffix);
                FormatterState.Set("AddValueSuffix", Formatter.AddValueSuffix, EncodeType.HtmlEncode);
                FormatterState.Set<string, object>("AdvancedFormat", Formatter.AdvancedFormat);

                ShowValueCheckBox.Checked = Formatter.ShowValue;
                ShowTickValueCheckbox.Checked = Formatter.ShowTickValues;
                AddValuePrefixCheckbox.Checked = Formatter.UseAddValuePrefix;
                AddValuePrefixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValuePrefix);
                // A text box is editable only while its matching checkbox is set.
                AddValuePrefixTextBox.Enabled = Formatter.UseAddValuePrefix;
                AddValueSuffixCheckbox.Checked = Formatter.UseAddValueSuffix;
                AddValueSuffixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValueSuffix);
                AddValueSuffixTextBox.Enabled = Formatter.UseAddValueSuffix;

                Initialized = true;
            }

            base.OnLoad(e);
        }

        public override void SaveTo(Visual visual)
        {
            // If validation failed, the formatter keeps its previous settings.
            if (!Page.IsValid)
            {
                return;
            }
            Formatter.ShowValue = FormatterState["ShowValue"];
            Formatter.ShowTickValues = FormatterState["ShowTickValues"];
            Formatter.UseAddValuePrefix = FormatterState["UseAddValuePrefix"];
            // Decodes the stored text, so a prefix typed as "&" is held as "&amp;" and saved back
            // as "&".
            Formatter.AddValuePrefix = WebUtility.HtmlDecode(FormatterState["AddValuePrefix"]);
            Formatter.UseAddValueSuffix = FormatterState["UseAddValueSuffix"];
            Formatter.AddValueSuffix = WebUtility.HtmlDecode(FormatterState["AddValueSuffix"]);
            Formatter.AdvancedFormat = FormatterState["AdvancedFormat"];
        }

        protected void OnOptionsTypeButtonClicked(object sender, EventArgs e)
        {
            // Only flips the flag; OnPreRender swaps the panels and the button caption.
            AdvancedOptions = !AdvancedOptions;
        }

        protected  void OnAddValuePrefixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            var checkbox = (RadCheckBox)sender;
            FormatterState.Set<string, object>("UseAddValuePrefix", checkbox.Checked);
            // Checked is nullable. A null value disables the text box, while the raw value is
            // still stored in state.
            AddValuePrefixTextBox.Enabled = checkbox.Checked ?? false;
        }

        protected void OnAddValuePrefixTextBoxTextChanged(object sender, EventArgs e)
        {
            // Encodes the text on every change, keeping the state value in the same encoded form
            // that SaveTo expects.
            FormatterState.Set("AddValuePrefix", ((TextBox)sender).Text, EncodeType.HtmlEncode);
        }

        protected void OnAddValueSuffixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            var checkbox = (RadCheckBox)sender;
            FormatterState.Set<string, object>("UseAddValueSuffix", checkbox.Checked);
            AddValueSuffixTextBox.Enabled = checkbox.Checked ?? false;
        }

        protected void OnAddValueSuffixTextBoxTextChanged(object sender, EventArgs e)
        {
            FormatterState.Set("AddValueSuffix", ((TextBox)sender).Text, EncodeType.HtmlEncode);
        }

        protected void OnShowValueCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set<string, object>("ShowValue", ((RadCheckBox)sender).Checked);
        }

        protected void OnShowTickValueCheckboxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set<string, object>("ShowTickValues", ((RadCheckBox)sender).Checked);
        }

        protected override string Format
        {
            get
            {
                var format = new JObject(new JProperty("chart", new JObject()));

                // A prefix or suffix is emitted in its encoded stored form only when its flag is
                // set, and as an empty string otherwise. Flags become "1" or "0"; for example,
                // ShowValue true and ShowTickValues false give showValue "1" and showTickValues
                // "0".
                format["chart"]["numberPrefix"] = FormatterState["UseAddValuePrefix"] ? FormatterState["AddValuePrefix"] : string.Empty;
                format["chart"]["numberSuffix"] = FormatterState["UseAddValueSuffix"] ? FormatterState["AddValueSuffix"] : string.Empty;
                format["chart"]["showTickValues"] = FormatterState["ShowTickValues"] ? "1" : "0";
                format["chart"]["showValue"] = FormatterState["ShowValue"] ? "1" : "0";

                // The basic JSON is passed through MergeAdvancedFormat, and the merged result is
                // what gets serialized.
                format = MergeAdvancedFormat(format);

                return format.ToString();
            }
        }

        /// <summary>
        /// Casts on every access, so a component whose formatter is not a GaugeFormatter throws
        /// InvalidCastException.
        /// </summary>
        private GaugeFormatter Formatter
        {
            get { return (GaugeFormatter) Component.Formatter; }
        }
    }
}
