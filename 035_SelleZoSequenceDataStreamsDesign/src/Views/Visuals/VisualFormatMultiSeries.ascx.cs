/*
 * A settings editor for a multi-series chart visual that keeps every option in FormatterState, a
 * store shared by all its members. While Initialized is false, OnLoad copies the formatter's
 * values into that store and into the basic-option controls. After that, the change handlers write
 * each edit back into the store. SaveTo copies the store onto the formatter, but only when the
 * page is valid. The Format property builds the chart's JSON settings from the same store, and
 * OnPreRender shows either the basic or the advanced panel depending on AdvancedOptions.
 */
using System;
using System.Net;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Controls;
using SelleZo.Sequence.DataStreams.Design.Controls.Visuals;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.EProcess;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public partial class VisualFormatMultiSeries : VisualFormatEditorBase
    {
        #region Methods
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The two panels are always opposite, so exactly one of them renders in any request.
            BasicFormatterPanel.Visible = !AdvancedOptions;
            AdvancedFormatterPanel.Visible = AdvancedOptions;
            // The button is labelled with the mode it switches to, not the mode currently shown.
            OptionsTypeButton.Text = (AdvancedOptions) ? "Basic Options" : "Advanced Options";

            base.OnPreRender(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Seeding runs only while Initialized is false. Setting it to true at the end stops
            // later loads from overwriting edits the handlers have recorded with the formatter's
            // older values.
            if (!Initialized)
            {
                // Text options go into the store HTML-encoded, and flags and selections go in
                // unchanged. Every reader of these text keys has to allow for that encoding.
                FormatterState.Set("UseShowCategory", Formatter.UseShowCategory);
                FormatterState.Set(
                    "ShowCategory",
                    Formatter.ShowCategory,
                    VisualEditorExtensions.EncodeType.HtmlEncode);

                FormatterState.Set("UseShowValue", Formatter.UseShowValue);
                FormatterState.Set(
                    "ShowValue",
                    Formatter.ShowValue,
                    VisualEditorExtensions.EncodeType.HtmlEncode);

                FormatterState.Set("UseAddValuePrefix", Formatter.UseAddValuePrefix);
                FormatterState.Set(
                    "AddValuePrefix",
                    Formatter.AddValuePrefix,
                    VisualEditorExtensions.EncodeType.HtmlEncode);

                FormatterState.Set("UseAddValueSuffix", Formatter.UseAddValueSuffix);
                FormatterState.Set(
                    "AddValueSuffix",
                    Formatter.AddValueSuffix,
                    VisualEditorExtensions.EncodeType.HtmlEncode);

                FormatterState.Set("GridLines", Formatter.GridLines);
                FormatterState.Set("LegendPosition", Formatter.LegendPosition);
                FormatterState.Set("ColorPalette", Formatter.ColorPalette);

                FormatterState.Set("AdvancedFormat", Formatter.AdvancedFormat);

                // Basic formatter
                ShowCategoryCheckBox.Checked = Formatter.UseShowCategory;
                // The textbox gets the plain HTML-decoded text, so the user never sees escaped
                // characters.
                ShowCategoryTextbox.Text = WebUtility.HtmlDecode(Formatter.ShowCategory);
                // Checked is a nullable bool. A null or false value disables the textbox, so only
                // an explicit true enables it.
                ShowCategoryTextbox.Enabled = ShowCategoryCheckBox.Checked.HasValue && ShowCategoryCheckBox.Checked.Value;

                ShowValueCheckbox.Checked = Formatter.UseShowValue;
                ShowValueTextBox.Text = WebUtility.HtmlDecode(Formatter.ShowValue);
                ShowValueTextBox.Enabled = ShowValueCheckbox.Checked.HasValue && ShowValueCheckbox.Checked.Value;

                AddValuePrefixCheckbox.Checked = Formatter.UseAddValuePrefix;
                AddValuePrefixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValuePrefix);
                AddValuePrefixTextBox.Enabled = Formatter.UseAddValuePrefix;

                AddValueSuffixCheckbox.Checked = Formatter.UseAddValueSuffix;
                AddValueSuffixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValueSuffix);
                AddValueSuffixTextBox.Enabled = Formatter.UseAddValueSuffix;

                GridLinesComboBox.SelectedValue = Formatter.GridLines;
                LegendComboBox.SelectedValue = Formatter.LegendPosition;
                ColorPalettePickerControl.SelectedValue = Formatter.ColorPalette;

                // The guard flag is set last, after the store and all controls have been filled.
                Initialized = true;
            }

            base.OnLoad(e);
        }
        #endregion Methods

        #region Events dispatchers

        protected void OnOptionsTypeButtonClicked(object sender, EventArgs e)
        {
            // This only flips the flag. OnPreRender runs after postback events, so the panels and
            // button text reflect the new mode in the same response.
            AdvancedOptions = ! AdvancedOptions;
        }

        public override void SaveTo(Visual visual)
        {
            // If validation fails, nothing is copied and the formatter keeps its previous values.
            if (Page.IsValid)
            {
                Formatter.UseShowCategory = FormatterState["UseShowCategory"];
                // The stored text is encoded, so it is decoded before being assigned. This way the
                // formatter holds the same plain text OnLoad first read from it.
                Formatter.ShowCategory = WebUtility.HtmlDecode(FormatterState["ShowCategory"]);

                Formatter.UseShowValue = FormatterState["UseShowValue"];
                Formatter.ShowValue = WebUtility.HtmlDecode(FormatterState["ShowValue"]);

                Formatter.UseAddValuePrefix = FormatterState["UseAddValuePrefix"];
                Formatter.AddValuePrefix = WebUtility.HtmlDecode(FormatterState["AddValuePrefix"]);

                Formatter.UseAddValueSuffix = FormatterState["UseAddValueSuffix"];
                Formatter.AddValueSuffix = WebUtility.HtmlDecode(FormatterState["AddValueSuffix"]);

                Formatter.GridLines = FormatterState["GridLines"];
                Formatter.LegendPosition = FormatterState["LegendPosition"];
                Formatter.ColorPalette = FormatterState["ColorPalette"];

                Formatter.AdvancedFormat = FormatterState["AdvancedFormat"];
            }

            return;
        }

        protected void OnShowCategoryCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // The flag is stored as the checkbox's nullable value. The matching textbox is enabled
            // only when that value is true.
            FormatterState.Set("UseShowCategory", ((RadCheckBox)sender).Checked);
            ShowCategoryTextbox.Enabled = ((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value;
        }

        protected void OnShowCategoryTextboxTextChanged(object sender, EventArgs e)
        {
            // Typed text is stored encoded, in the same form OnLoad used, so SaveTo's decode
            // applies equally to seeded and edited values.
            FormatterState.Set(
                "ShowCategory",
                ((TextBox)sender).Text,
                VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnShowValueCheckboxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set("UseShowValue", ((RadCheckBox)sender).Checked);
            ShowValueTextBox.Enabled = ((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value;
        }

        protected void OnShowValueTextBoxTextChanged(object sender, EventArgs e)
        {
            FormatterState.Set(
                "ShowValue",
                ((TextBox)sender).Text,
                VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnAddValuePrefixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set("UseAddValuePrefix", ((RadCheckBox)sender).Checked);
            AddValuePrefixTextBox.Enabled = ((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value;
        }

        protected void OnAddValuePrefixTextBoxTextChanged(object sender, EventArgs e)
        {
            FormatterState.Set(
                "AddValuePrefix",
                ((TextBox)sender).Text,
                VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnAddValueSuffixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set("UseAddValueSuffix", ((RadCheckBox)sender).Checked);
            AddValueSuffixTextBox.Enabled = ((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value;
        }

        protected void OnAddValueSuffixTextBoxTextChanged(object sender, EventArgs e)
        {
            FormatterState.Set(
                "AddValueSuffix",
                ((TextBox)sender).Text,
                VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnGridLinesComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Only the selected value is stored. Format decides how that value becomes chart
            // settings.
            FormatterState.Set("GridLines", ((RadComboBox)sender).SelectedValue);
        }

        protected void OnLegendComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            FormatterState.Set("LegendPosition", ((RadComboBox)sender).SelectedValue);
        }
        #endregion Events dispatchers

        #region Private

        #region Properties
        /// <summary>
        /// Builds a JSON object with a single "chart" property from the store. For example, a
        /// LegendPosition of "bottom" and a GridLines of "Dashed" produce showLegend "1",
        /// legendPosition "bottom" and dashed grey division lines at alpha 50. MergeAdvancedFormat
        /// runs on the result only after all the basic keys have been set.
        /// </summary>
        protected override string Format
        {
            get
            {
                // Set palette
                JObject root = new JObject(new JProperty("chart", new JObject(new JProperty("paletteColors", FormatterState["ColorPalette"]))));

                // Set Basic format values
                root["chart"]["numberPrefix"] = FormatterState["UseAddValuePrefix"] ? FormatterState["AddValuePrefix"] : string.Empty;
                // Each text option is written only when its flag is set, and otherwise as an empty
                // string. This means the key is always present in the output. The text is taken
                // from the store as stored, that is, in its encoded form.
                root["chart"]["numberSuffix"] = FormatterState["UseAddValueSuffix"] ? FormatterState["AddValueSuffix"] : string.Empty;
                // The category caption feeds the x-axis name, and the value caption feeds the
                // y-axis name.
                root["chart"]["xAxisName"] = FormatterState["UseShowCategory"] ? FormatterState["ShowCategory"] : string.Empty;
                root["chart"]["yAxisName"] = FormatterState["UseShowValue"] ? FormatterState["ShowValue"] : string.Empty;

                // Legend
                if (string.IsNullOrEmpty(FormatterState["LegendPosition"]))
                {
                    // An empty or null position hides the legend and writes no legendPosition key.
                    // Any non-empty value shows the legend and passes through unchanged.
                    root["chart"]["showLegend"] = "0";
                }
                else
                {
                    root["chart"]["showLegend"] = "1";
                    root["chart"]["legendPosition"] = FormatterState["LegendPosition"];
                }

                // Gridlines
                string gridLines = FormatterState["GridLines"];
                // A null or empty gridlines value turns the division lines transparent (alpha 0)
                // and switches off alternating grid colours.
                if (string.IsNullOrEmpty(gridLines))
                {
                    root["chart"]["divLineDashed"] = "0";
                    root["chart"]["divLineAlpha"] = "0";
                    root["chart"]["divLineIsDashed"] = "0";
                    root["chart"]["showAlternateHGridColor"] = "0";
                    root["chart"]["showAlternateVGridColor"] = "0";
                }
                else if (gridLines.Equals("Dashed", StringComparison.OrdinalIgnoreCase))
                {
                    // The "Dashed" match ignores case, so "dashed" takes this branch too. Dash and
                    // gap lengths are both 1, with a grey line at alpha 50.
                    root["chart"]["divLineDashed"] = "1";
                    root["chart"]["divLineIsDashed"] = "1";
                    root["chart"]["divlineColor"] = "#999999";
                    root["chart"]["divLineAlpha"] = "50";
                    root["chart"]["divLineDashLen"] = "1";
                    root["chart"]["divLineGapLen"] = "1";
                    root["chart"]["showAlternateHGridColor"] = "0";
                    root["chart"]["showAlternateVGridColor"] = "0";
                }
                else
                {
                    // Any other non-empty value, known or not, falls through to solid light-grey
                    // lines at full alpha with alternating grid colours. Only this branch sets
                    // divLineThickness.
                    root["chart"]["divLineDashed"] = "0";
                    root["chart"]["divLineIsDashed"] = "0";
                    root["chart"]["divLineAlpha"] = "100";
                    root["chart"]["divlineColor"] = "#cccccc";
                    root["chart"]["showAlternateHGridColor"] = "1";
                    root["chart"]["showAlternateVGridColor"] = "1";
                    root["chart"]["divLineThickness"] = "1";
                }

                // Set Advanced format values
                root = MergeAdvancedFormat(root);

                // The merged object is returned as indented JSON text, since JToken.ToString
                // formats with indentation by default.
                return root.ToString();
            }
        }

        private MultiSeriesFormatter Formatter
        {
            // The cast throws InvalidCastException if the component's formatter is of any other
            // type. This control therefore assumes a multi-series formatter on every access.
            get { return (MultiSeriesFormatter)Component.Formatter; }
        }
        #endregion Properties

        #endregion Private
    }
}
