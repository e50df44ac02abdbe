using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Controls;
using SelleZo.Sequence.DataStreams.Design.Controls.Visuals;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public partial class VisualFormatMultiSeries
    {
        protected global::System.Web.UI.WebControls.Panel BasicFormatterPanel;

        protected RadCheckBox ShowCategoryCheckBox;

        protected global::System.Web.UI.WebControls.TextBox ShowCategoryTextbox;

        protected RadCheckBox ShowValueCheckbox;

        protected global::System.Web.UI.WebControls.TextBox ShowValueTextBox;

        protected RadCheckBox AddValuePrefixCheckbox;

        protected global::System.Web.UI.WebControls.TextBox AddValuePrefixTextBox;

        protected RadCheckBox AddValueSuffixCheckbox;

        protected global::System.Web.UI.WebControls.TextBox AddValueSuffixTextBox;

        protected RadComboBox GridLinesComboBox;

        protected RadComboBox LegendComboBox;

        protected ColorPalettePicker ColorPalettePickerControl;

        protected global::System.Web.UI.WebControls.Panel AdvancedFormatterPanel;

        protected VisualFormatAdvanced AdvancedFormatControl;

        protected global::System.Web.UI.WebControls.Panel FormatOptionsPanel;

        protected global::System.Web.UI.WebControls.LinkButton OptionsTypeButton;

        protected VisualPreviewView VisualPreview;
    }
}
