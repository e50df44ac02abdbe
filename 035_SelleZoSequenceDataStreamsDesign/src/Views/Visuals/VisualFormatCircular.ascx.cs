/*
 * Edits the settings of a circular chart formatter in a web user control. On the first load, the
 * formatter's values are copied into FormatterState and into the check boxes, text boxes, combo
 * box and palette picker. After that, each control's change handler writes only to FormatterState.
 * Both the Format property, which builds chart JSON, and SaveTo, which copies settings back onto
 * the formatter, read that working copy rather than the controls. OnPreRender shows the basic or
 * the advanced panel according to AdvancedOptions.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Rad.Web.UI;
using System;
using System.Net;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// Circular formatter visual editor implementation
    /// </summary>
    public partial class VisualFormatCircular: VisualFormatEditorBase
    {
        /// <summary>
        /// OnLoad event handler
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnLoad(EventArgs e)
        {
            // Only the first load seeds the state and the controls. Later loads skip this block,
            // so values already written by the change handlers are not overwritten by the stored
            // formatter.
            if (!Initialized)
            {
                FormatterState.Set("ShowLabels", Formatter.ShowLabels);
                FormatterState.Set("ShowValues", Formatter.ShowValues);

                FormatterState.Set("UseAddValuePrefix", Formatter.UseAddValuePrefix);
                // Prefix and suffix go into state with the HtmlEncode option. SaveTo runs
                // HtmlDecode on them when it writes them back to the formatter.
                FormatterState.Set("AddValuePrefix", Formatter.AddValuePrefix, VisualEditorExtensions.EncodeType.HtmlEncode);

                FormatterState.Set("UseAddValueSuffix", Formatter.UseAddValueSuffix);
                FormatterState.Set("AddValueSuffix", Formatter.AddValueSuffix, VisualEditorExtensions.EncodeType.HtmlEncode);

                FormatterState.Set("AddValueByPercentage", Formatter.AddValueByPercentage);
                FormatterState.Set("AddTooltipsByPercentage", Formatter.AddTooltipsByPercentage);

                FormatterState.Set("LegendPosition", Formatter.LegendPosition);
                FormatterState.Set("ColorPalette", Formatter.ColorPalette);

                FormatterState.Set("AdvancedFormat", Formatter.AdvancedFormat);

                ShowLabelsCheckBox.Checked = Formatter.ShowLabels;
                ShowValueCheckbox.Checked = Formatter.ShowValues;

                AddValuePrefixCheckbox.Checked = Formatter.UseAddValuePrefix;
                // The stored formatter value is decoded for display, so a saved "&amp;" shows in
                // the box as "&".
                AddValuePrefixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValuePrefix);
                // The text box is editable only while its check box is on. The check box handlers
                // keep this in step on later requests.
                AddValuePrefixTextBox.Enabled = Formatter.UseAddValuePrefix;
                AddValueSuffixCheckbox.Checked = Formatter.UseAddValueSuffix;
                AddValueSuffixTextBox.Text = WebUtility.HtmlDecode(Formatter.AddValueSuffix);
                AddValueSuffixTextBox.Enabled = Formatter.UseAddValueSuffix;

                ShowValuesByPrcCheckBox.Checked = Formatter.AddValueByPercentage;
                ShowTooltipsByPrcCheckBox.Checked = Formatter.AddTooltipsByPercentage;

                LegendComboBox.SelectedValue = Formatter.LegendPosition;
                ColorPalettePickerControl.SelectedValue = Formatter.ColorPalette;

                Initialized = true;
            }

            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // PreRender runs after the click handlers, so a toggle made in
            // OnOptionsTypeButtonClicked shows in the same response. The button label names the
            // mode the user would switch to, not the current one.
            BasicFormatterPanel.Visible = !AdvancedOptions;
            AdvancedFormatterPanel.Visible = AdvancedOptions;
            OptionsTypeButton.Text = AdvancedOptions ? "Basic Options" : "Advanced Options";

            base.OnPreRender(e);
        }

        protected void OnOptionsTypeButtonClicked(object sender, EventArgs e)
        {
            // Only flips the flag; the panels themselves are swapped in OnPreRender.
            AdvancedOptions = !AdvancedOptions;
        }

        protected void OnResetButtonClick(object sender, EventArgs e)
        {

        }

        protected void OnPreviewButtonClick(object sender, EventArgs e)
        {
            
        }

        public override void SaveTo(Visual visual)
        {
            // If page validation failed, the formatter keeps all its previous values.
            if(!Page.IsValid)
            {
                return;
            }

            // Values come from FormatterState rather than from the controls, so they include every
            // change handled so far, including AdvancedFormat, which no handler here sets.
            Formatter.ShowLabels = FormatterState["ShowLabels"];
            Formatter.ShowValues = FormatterState["ShowValues"];
            Formatter.UseAddValuePrefix = FormatterState["UseAddValuePrefix"];
            Formatter.AddValuePrefix = WebUtility.HtmlDecode(FormatterState["AddValuePrefix"]);
            Formatter.UseAddValueSuffix = FormatterState["UseAddValueSuffix"];
            Formatter.AddValueSuffix = WebUtility.HtmlDecode(FormatterState["AddValueSuffix"]);
            Formatter.AddValueByPercentage = FormatterState["AddValueByPercentage"];
            Formatter.AddTooltipsByPercentage = FormatterState["AddTooltipsByPercentage"];
            Formatter.LegendPosition = FormatterState["LegendPosition"];
            Formatter.ColorPalette = FormatterState["ColorPalette"];
            Formatter.AdvancedFormat = FormatterState["AdvancedFormat"];
        }

        protected void OnShowLabelsCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set("ShowLabels", ((RadCheckBox)sender).Checked);
        }

        protected void OnShowValueCheckboxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set("ShowValues", ((RadCheckBox)sender).Checked);
        }

        protected void OnAddValuePrefixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            var checkBox = (RadCheckBox)sender;
            FormatterState.Set("UseAddValuePrefix", checkBox.Checked);
            // The box is enabled only when Checked is exactly true; any other value leaves it
            // disabled.
            AddValuePrefixTextBox.Enabled = checkBox.Checked == true;
        }

        protected void OnAddValuePrefixTextBoxTextChanged(object sender, EventArgs e)
        {
            // Each text change replaces the whole stored prefix with the new text, stored with the
            // HtmlEncode option.
            FormatterState.Set("AddValuePrefix", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnAddValueSuffixCheckboxCheckedChanged(object sender, EventArgs e)
        {
            var checkBox = (RadCheckBox)sender;
            FormatterState.Set("UseAddValueSuffix", checkBox.Checked);
            AddValueSuffixTextBox.Enabled = checkBox.Checked == true;
        }

        protected void OnAddValueSuffixTextBoxTextChanged(object sender, EventArgs e)
        {
            FormatterState.Set("AddValueSuffix", ((TextBox)sender).Text, VisualEditorExtensions.EncodeType.HtmlEncode);
        }

        protected void OnShowValuesByPrcCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set("AddValueByPercentage", ((RadCheckBox)sender).Checked);
        }

        protected void OnShowTooltipsByPrcCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            FormatterState.Set("AddTooltipsByPercentage", ((RadCheckBox)sender).Checked);
        }

        protected void OnLegendComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Stores the selected value string. An empty value makes Format turn the legend off.
            FormatterState.Set("LegendPosition", ((RadComboBox)sender).SelectedValue);
        }

        protected override string Format
        {
            get
            {
                // Builds an object of the form {"chart":{...}} in which every flag is the string
                // "1" or "0". For example, ShowLabels true with ShowValues false gives showLabels
                // "1" and showValues "0".
                var jchart = new JObject(
                    new JProperty("chart", new JObject(
                        new JProperty("showLabels", FormatterState["ShowLabels"] ? "1" : "0"),
                        new JProperty("showValues", FormatterState["ShowValues"] ? "1" : "0"),
                        new JProperty("paletteColors", FormatterState["ColorPalette"]),
                        new JProperty("showPercentValues", FormatterState["AddValueByPercentage"] ? "1" : "0"))));

                if (FormatterState["UseAddValuePrefix"])
                {
                    // numberPrefix is added only while the prefix is switched on. It takes the
                    // state value as stored with the HtmlEncode option, not the decoded form that
                    // SaveTo writes.
                    jchart["chart"]["numberPrefix"] = FormatterState["AddValuePrefix"];
                }

                if (FormatterState["UseAddValueSuffix"])
                {
                    jchart["chart"]["numberSuffix"] = FormatterState["AddValueSuffix"];
                }

                // A chosen position such as "bottom" gives showLegend "1" plus legendPosition
                // "bottom". A null or empty position gives showLegend "0" and no legendPosition
                // key at all.
                if (!String.IsNullOrEmpty(FormatterState["LegendPosition"]))
                {
                    jchart["chart"]["showLegend"] = "1";
                    jchart["chart"]["legendPosition"] = FormatterState["LegendPosition"];
                }
                else
                {
                    jchart["chart"]["showLegend"] = "0";
                }

                // Unlike the optional keys above, showPercentInToolTip is always written, as "1"
                // or "0".
                jchart["chart"]["showPercentInToolTip"] = FormatterState["AddTooltipsByPercentage"] ? "1" : "0";

                // The object returned by MergeAdvancedFormat replaces jchart, so the serialized
                // text is the merged result.
                jchart = MergeAdvancedFormat(jchart);
                return jchart.ToString();
            }
        }

        /// <summary>
        /// Current visual formatter
        /// </summary>
        private CircularVisualFormatter Formatter => (CircularVisualFormatter)Component.Formatter;
    }
}
