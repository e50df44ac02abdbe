namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public partial class VisualFormatCircular
    {
        protected global::System.Web.UI.WebControls.Panel BasicFormatterPanel;

        protected global::SelleZo.Rad.Web.UI.RadCheckBox ShowLabelsCheckBox;

        protected global::SelleZo.Rad.Web.UI.RadCheckBox ShowValueCheckbox;

        protected global::SelleZo.Rad.Web.UI.RadCheckBox AddValuePrefixCheckbox;

        protected global::System.Web.UI.WebControls.TextBox AddValuePrefixTextBox;

        protected global::SelleZo.Rad.Web.UI.RadCheckBox AddValueSuffixCheckbox;

        protected global::System.Web.UI.WebControls.TextBox AddValueSuffixTextBox;

        protected global::SelleZo.Rad.Web.UI.RadCheckBox ShowValuesByPrcCheckBox;

        protected global::SelleZo.Rad.Web.UI.RadCheckBox ShowTooltipsByPrcCheckBox;

        protected global::SelleZo.Rad.Web.UI.RadComboBox LegendComboBox;

        protected ColorPalettePicker ColorPalettePickerControl;

        protected global::System.Web.UI.WebControls.Panel AdvancedFormatterPanel;

        protected VisualFormatAdvanced AdvancedFormatControl;

        protected global::System.Web.UI.WebControls.Panel FormatOptionsPanel;

        protected global::System.Web.UI.WebControls.LinkButton OptionsTypeButton;

        protected VisualPreviewView VisualPreview;
    }
}
