/*
 * Edits the display options of a line, column or bar chart and turns them into a JSON chart
 * format. On the first load, OnLoad copies the formatter's settings into FormatterState and into
 * the controls. After that, each change handler writes one control's value back into
 * FormatterState, and OnPreRender refills the controls from that state. SaveTo copies the state
 * back onto the formatter, but only when the page is valid. Format builds a "chart" JSON object
 * from the same state keys and passes it through MergeAdvancedFormat.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;
    using Newtonsoft.Json.Linq;
    using System.Drawing;

    /// <summary>
    /// Basic options panel for chart formatting, with a toggle to the advanced format editor; every
    /// value it edits lives under a fixed FormatterState key.
    /// </summary>
    public class VisualFormatLineColumnBar : VisualFormatEditorBase
    {
        protected Panel BasicFormatterPanel;

        /// <summary>
        /// Each checkbox is paired with the text box after it, and that text box is enabled only
        /// while the checkbox is checked.
        /// </summary>
        protected RadCheckBox ShowCategoryCheckBox;
        protected TextBox ShowCategoryTextbox;
        protected RadCheckBox ShowValueCheckbox;
        protected TextBox ShowValueTextBox;
        protected RadCheckBox AddValuePrefixCheckbox;
        protected TextBox AddValuePrefixTextBox;
        protected RadCheckBox AddValueSuffixCheckbox;
        protected TextBox AddValueSuffixTextBox;

        protected RadComboBox GridLinesComboBox;
        protected RadColorPicker ColorPalettePickerControl;

        protected Panel AdvancedFormatterPanel;
        protected VisualFormatAdvanced AdvancedFormatControl;
        protected Panel FormatOptionsPanel;

        protected LinkButton OptionsTypeButton;

        protected VisualPreviewView VisualPreview;

        /// <summary>
        /// Only one of the two panels is shown, and the toggle button is labelled with the name of
        /// the mode that is not showing.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            this.BasicFormatterPanel.Visible = !this.AdvancedOptions;
            this.AdvancedFormatterPanel.Visible = this.AdvancedOptions;
            this.OptionsTypeButton.Text = this.AdvancedOptions ? "Basic Options" : "Advanced Options";

            // This runs on every request, after the change handlers for this postback, so the
            // controls always show what is in state.
            LoadFormatterStateValues();

            base.OnPreRender(e);
        }

        /// <summary>
        /// Flips the mode on the click postback; OnPreRender runs later in the same request, so the
        /// panels switch in the response to this click.
        /// </summary>
        protected void OnOptionsTypeButtonClicked(object sender, EventArgs e)
        {
            this.AdvancedOptions = !this.AdvancedOptions;
        }

        /// <summary>
        /// Seeds state from the saved formatter only while Initialized is false, so later postbacks
        /// keep the edits already held in state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!this.Initialized)
            {
                this.FormatterState.Set("ShowCategory", this.Formatter.ShowCategory);
                // Text values go into state through the HtmlEncode setter, while the text boxes
                // receive the decoded text for display.
                this.FormatterState.Set("ShowCategoryText", this.Formatter.ShowCategoryText, VisualEditorExtensions.EncodeType.HtmlEncode);
                this.FormatterState.Set("ShowValue", this.Formatter.ShowValue);
                this.FormatterState.Set("ShowValueText", this.Formatter.ShowValueText, VisualEditorExtensions.EncodeType.HtmlEncode);
                this.FormatterState.Set("UseAddValuePrefix", this.Formatter.UseAddValuePrefix);
                this.FormatterState.Set("AddValuePrefix", this.Formatter.AddValuePrefix, VisualEditorExtensions.EncodeType.HtmlEncode);
                this.FormatterState.Set("UseAddValueSuffix", this.Formatter.UseAddValueSuffix);
                this.FormatterState.Set("AddValueSuffix", this.Formatter.AddValueSuffix, VisualEditorExtensions.EncodeType.HtmlEncode);
                this.FormatterState.Set("GridLines", this.Formatter.GridLines);
                this.FormatterState.Set("ColorPalette", this.Formatter.ColorPalette);
                this.FormatterState.Set("AdvancedFormat", this.Formatter.AdvancedFormat);

                this.ShowCategoryCheckBox.Checked = this.Formatter.ShowCategory;
                this.ShowCategoryTextbox.Text = WebUtility.HtmlDecode(this.Formatter.ShowCategoryText);
                // Checked is a nullable bool; a null value counts as unchecked and disables the
                // box.
                this.ShowCategoryTextbox.Enabled = (this.ShowCategoryCheckBox.Checked.HasValue && this.ShowCategoryCheckBox.Checked.Value);

                this.ShowValueCheckbox.Checked = this.Formatter.ShowValue;
                this.ShowValueTextBox.Text = WebUtility.HtmlDecode(this.Formatter.ShowValueText);
                this.ShowValueTextBox.Enabled = (this.ShowValueCheckbox.Checked.HasValue && this.ShowValueCheckbox.Checked.Value);

                this.AddValuePrefixCheckbox.Checked = this.Formatter.UseAddValuePrefix;
                this.AddValuePrefixTextBox.Text = WebUtility.HtmlDecode(this.Formatter.AddValuePrefix);
                // Unlike the two boxes above, the prefix and suffix boxes take their enabled flag
                // directly from the formatter's booleans.
                this.AddValuePrefixTextBox.Enabled = this.Formatter.UseAddValuePrefix;

                this.AddValueSuffixCheckbox.Checked = this.Formatter.UseAddValueSuffix;
                this.AddValueSuffixTextBox.Text = WebUtility.HtmlDecode(this.Formatter.AddValueSuffix);
                this.AddValueSuffixTextBox.Enabled = this.Formatter.UseAddValueSuffix;

                this.GridLinesComboBox.SelectedValue = this.Formatter.GridLines;
                WebColorConverter converter = new WebColorConverter();
                // WebColorConverter parses the stored palette string into a Color; a string it
                // cannot parse raises an exception from the converter.
                this.ColorPalettePickerControl.SelectedColor = (Color)converter.ConvertFromString(this.Formatter.ColorPalette);

                // Set only after all values are copied, so every value is seeded before later
                // requests skip this branch.
                this.Initialized = true;
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Pushes every FormatterState value into its control. Each text box gets the decoded text,
        /// and each text box's enabled flag follows its checkbox's Checked value, with null treated
        /// as false.
        /// </summary>
        private void LoadFormatterStateValues()
        {
            string showCategoryText = WebUtility.HtmlDecode(FormatterState["ShowCategoryText"]);
            string showValueText = WebUtility.HtmlDecode(FormatterState["ShowValueText"]);

            // The text values are decoded and written back through the encoding setter on every
            // request, so they stay encoded once.
            FormatterState.Set("ShowCategoryText", showCategoryText, VisualEditorExtensions.EncodeType.HtmlEncode);
            FormatterState.Set("ShowValueText", showValueText, VisualEditorExtensions.EncodeType.HtmlEncode);

            this.ShowCategoryCheckBox.Checked = FormatterState["ShowCategory"];
            this.ShowCategoryTextbox.Text = WebUtility.HtmlDecode(FormatterState["ShowCategoryText"]);
            this.ShowCategoryTextbox.Enabled = (this.ShowCategoryCheckBox.Checked.HasValue && this.ShowCategoryCheckBox.Checked.Value);

            this.ShowValueCheckbox.Checked = FormatterState["ShowValue"];
            this.ShowValueTextBox.Text = WebUtility.HtmlDecode(FormatterState["ShowValueText"]);
            this.ShowValueTextBox.Enabled = (this.ShowValueCheckbox.Checked.HasValue && this.ShowValueCheckbox.Checked.Value);

            // Here the prefix and suffix boxes follow the checkbox state rather than the formatter
            // booleans used in OnLoad.
            this.AddValuePrefixCheckbox.Checked = FormatterState["UseAddValuePrefix"];
            this.AddValuePrefixTextBox.Text = WebUtility.HtmlDecode(FormatterState["AddValuePrefix"]);
            this.AddValuePrefixTextBox.Enabled = (this.AddValuePrefixCheckbox.Checked.HasValue && this.AddValuePrefixCheckbox.Checked.Value);

            this.AddValueSuffixCheckbox.Checked = FormatterState["UseAddValueSuffix"];
            this.AddValueSuffixTextBox.Text = WebUtility.HtmlDecode(FormatterState["AddValueSuffix"]);
            this.AddValueSuffixTextBox.Enabled = (this.AddValueSuffixCheckbox.Checked.HasValue && this.AddValueSuffixCheckbox.Checked.Value);

            this.GridLinesComboBox.SelectedValue = FormatterState["GridLines"];

            WebColorConverter converter = new WebColorConverter();
            this.ColorPalettePickerControl.SelectedColor = (Color)converter.ConvertFromString(FormatterState["ColorPalette"]);
        }

        /// <summary>
        /// Reads the query field table from the editor's shared state. The cast of a missing entry
        /// gives null, which the label helpers test for.
        /// </summary>
        protected QueryFieldsData QueryFields
        {
            get
            {
                return (QueryFieldsData)this.Editor.State["QueryFieldsDataTable"];
            }
        }

        /// <summary>
        /// Gets the category label. With no field table it returns an empty string, even when
        /// persisted text exists. Otherwise non-empty persisted text wins. Failing both, it takes
        /// the label of the first valid field whose Grouping is true. Example: persisted "Region"
        /// with a table present yields "Region"; an empty persisted value yields the first grouping
        /// field's label.
        /// </summary>
        private string GetCategoryLabelText(string persistedText)
        {
            if (this.QueryFields == null) 
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(persistedText)) 
            {
                return persistedText;
            }

            return this.QueryFields.Where(
                m => m.Grouping == true && m.Valid).FirstOrDefault().Label;
        }

        /// <summary>
        /// Mirrors GetCategoryLabelText, but falls back to the first valid field whose Grouping is
        /// not true, which covers the value columns.
        /// </summary>
        private string GetValueLabelText(string persistedText)
        {
            if (this.QueryFields == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(persistedText))
            {
                return persistedText;
            }

            return this.QueryFields.Where(
                m => m.Grouping != true && m.Valid).FirstOrDefault().Label;
        }

        /// <summary>
        /// Leaves the formatter untouched when validation failed. Text is decoded on the way out,
        /// so the formatter holds plain text while FormatterState holds the encoded form.
        /// </summary>
        public override void SaveTo(Visual visual)
        {
            if (!this.Page.IsValid) return;

            // Flags and text are copied from state rather than from the controls, so values set by
            // change handlers on earlier postbacks are saved too.
            this.Formatter.ShowCategory = FormatterState["ShowCategory"];
            this.Formatter.ShowCategoryText = WebUtility.HtmlDecode(FormatterState["ShowCategoryText"]);
            this.Formatter.ShowValue = FormatterState["ShowValue"];
            this.Formatter.ShowValueText = WebUtility.HtmlDecode(FormatterState["ShowValueText"]);
            this.Formatter.UseAddValuePrefix = FormatterState["UseAddValuePrefix"];
            this.Formatter.AddValuePrefix = WebUtility.HtmlDecode(FormatterState["AddValuePrefix"]);
            this.Formatter.UseAddValueSuffix = FormatterState["UseAddValueSuffix"];
            this.Formatter.AddValueSuffix = WebUtility.HtmlDecode(FormatterState["AddValueSuffix"]);
            this.Formatter.ColorPalette = FormatterState["ColorPalette"];
            this.Formatter.GridLines = FormatterState["GridLines"];
            this.Formatter.AdvancedFormat = FormatterState["AdvancedFormat"];
        }

        protected void OnShowCategoryCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // Stores the raw nullable Checked value and updates the paired text box at once, so
            // the box state matches before OnPreRender reloads it.
            this.FormatterState.Set("ShowCategory", ((RadCheckBox)sender).Checked);
            this.ShowCategoryTextbox.Enabled = (((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value);
        }

        protected void OnShowCategoryTextboxTextChanged(object sender, EventArgs e)
        {
            // Stored through the HtmlEncode setter, matching how OnLoad seeds this key.
            this.FormatterState.Set("ShowCategoryText", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnShowValueCheckboxCheckedChanged(object sender, EventArgs e)
        {
            this.FormatterState.Set("ShowValue", ((RadCheckBox)sender).Checked);
            this.ShowValueTextBox.Enabled = (((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value);
        }

        protected void OnShowValueTextBoxTextChanged(object sender, EventArgs e)
        {
            this.FormatterState.Set("ShowValueText", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnAddValuePrefixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            this.FormatterState.Set("UseAddValuePrefix", ((RadCheckBox)sender).Checked);
            this.AddValuePrefixTextBox.Enabled = (((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value);
        }

        protected void OnAddValuePrefixTextBoxTextChanged(object sender, EventArgs e)
        {
            this.FormatterState.Set("AddValuePrefix", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnAddValueSuffixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            this.FormatterState.Set("UseAddValueSuffix", ((RadCheckBox)sender).Checked);
            this.AddValueSuffixTextBox.Enabled = (((RadCheckBox)sender).Checked.HasValue && ((RadCheckBox)sender).Checked.Value);
        }

        protected void OnAddValueSuffixTextBoxTextChanged(object sender, EventArgs e)
        {
            this.FormatterState.Set("AddValueSuffix", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        /// <summary>
        /// Stores the selected item's value string, which Format compares against "Dashed" or tests
        /// for empty.
        /// </summary>
        protected void OnGridLinesComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.FormatterState.Set("GridLines", ((RadComboBox)sender).SelectedValue);
        }

        protected void OnColorPalettePickerControlColorChanged(object sender, EventArgs e)
        {
            // Stores a colour name from GetBasicColorName rather than a Color, since OnLoad and
            // LoadFormatterStateValues read it back through WebColorConverter and Format writes it
            // as paletteColors.
            this.FormatterState.Set("ColorPalette", VisualEditorExtensions.GetBasicColorName(((RadColorPicker)sender).SelectedColor));
        }

        /// <summary>
        /// Builds {"chart": {...}} from state. paletteColors is set first; axis names, grid line
        /// settings, prefix and suffix follow. The whole object then goes through
        /// MergeAdvancedFormat and is serialised with JObject.ToString.
        /// </summary>
        protected override string Format
        {
            get
            {
                string topLevelName = "chart";
                var jObj = new JObject(new JProperty(topLevelName, new JObject(new JProperty("paletteColors", FormatterState["ColorPalette"]))));

                // The axis name is the stored text as held in state, without decoding, when the
                // flag is on, and an empty string when it is off.
                jObj[topLevelName]["xAxisName"] =
                        FormatterState["ShowCategory"] ?
                        FormatterState["ShowCategoryText"]
                        : string.Empty;

                jObj[topLevelName]["yAxisName"] =
                        FormatterState["ShowValue"] ?
                        FormatterState["ShowValueText"]
                        : string.Empty;

                // Three cases. An empty or null value hides the division lines with alpha "0".
                // "Dashed", matched case-insensitively so "dashed" also counts, gives grey 1-pixel
                // dashes at alpha 50. Any other value, for example "Solid", gives solid lines at
                // alpha 100 with alternating grid colours.
                string gridLines = FormatterState["GridLines"];
                if (string.IsNullOrEmpty(gridLines))
                {
                    jObj["chart"]["divLineDashed"] = "0";
                    jObj["chart"]["divLineAlpha"] = "0";
                    jObj["chart"]["divLineIsDashed"] = "0";
                    jObj["chart"]["showAlternateHGridColor"] = "0";
                    jObj["chart"]["showAlternateVGridColor"] = "0";    
                }
                else if(gridLines.Equals("Dashed", StringComparison.OrdinalIgnoreCase))
                {
                    jObj["chart"]["divLineDashed"] = "1";
                    jObj["chart"]["divLineIsDashed"] = "1";
                    jObj["chart"]["divlineColor"] = "#999999";
                    jObj["chart"]["divLineAlpha"] = "50";
                    jObj["chart"]["divLineDashLen"] = "1";
                    jObj["chart"]["divLineGapLen"] = "1";
                    jObj["chart"]["showAlternateHGridColor"] = "0";
                    jObj["chart"]["showAlternateVGridColor"] = "0";
                    jObj["chart"]["divLineThickness"] = "1";
                }
                else
                {
                    jObj["chart"]["divLineDashed"] = "0";
                    jObj["chart"]["divLineIsDashed"] = "0";
                    jObj["chart"]["divLineAlpha"] = "100";
                    jObj["chart"]["divlineColor"] = "#cccccc";
                    jObj["chart"]["showAlternateHGridColor"] = "1";
                    jObj["chart"]["showAlternateVGridColor"] = "1";
                    jObj["chart"]["divLineThickness"] = "1";
                }

                // Prefix and suffix follow the same on/off rule as the axis names; when a checkbox
                // is off, an empty string is written rather than leaving the property out.
                jObj[topLevelName]["numberPrefix"] =
                        FormatterState["UseAddValuePrefix"] ?
                        FormatterState["AddValuePrefix"]
                        : string.Empty;

                jObj[topLevelName]["numberSuffix"] =
                        FormatterState["UseAddValueSuffix"] ?
                        FormatterState["AddValueSuffix"]
                        : string.Empty;

                // The merged object replaces jObj, so whatever MergeAdvancedFormat returns is what
                // gets serialised.
                jObj = this.MergeAdvancedFormat(jObj);

                return jObj.ToString();
            }
        }

        /// <summary>
        /// Casts the component's formatter, so a formatter of another type throws
        /// InvalidCastException on first use.
        /// </summary>
        private LineColumnBarFormatter Formatter
        {
            get
            {
                return (LineColumnBarFormatter)this.Component.Formatter;
            }
        }
    }
}
