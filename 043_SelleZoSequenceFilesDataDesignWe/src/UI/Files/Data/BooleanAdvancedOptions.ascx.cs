/*
 * Edits the Boolean converter of an advanced option inside the options dialog. Radio index 0 means
 * default conversion with no converter; any other index enables text boxes for the true and false
 * strings and, for the From direction, a case checkbox. On load the control registers itself with
 * the hosting page, and on the first request it fills its fields from the page's option. When the
 * page calls UpdateConverter, the control builds a new AdvancedOption from the form and stores it
 * back on the page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    public class BooleanAdvancedOptions : SequenceUserControl, IAdvancedOptionsPropertiesEditor
    {
        protected RadioButtonList DefaultOptions;
        protected TextBox BooleanTrueOptionTextBox;
        protected RequiredFieldValidator CustomValueTrueValidator;
        protected TextBox BooleanFalseOptionTextBox;
        protected RequiredFieldValidator CustomValueFalseValidator;
        protected CheckBox CaseSensitiveCheckBox;
        protected Label CaseSensitiveLabel;

        /// <summary>
        /// The hosting page must implement IAdvancedOptionsEditor; on any other page this cast
        /// throws InvalidCastException.
        /// </summary>
        private IAdvancedOptionsEditor Editor { get { return (IAdvancedOptionsEditor)Page; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only the first request copies the stored option into the controls. On postbacks the
            // controls keep whatever the user has entered.
            if (!IsPostBack)
            {
                var option = Editor.AdvancedOption;
                switch (option.ConverterType)
                {
                    case ConverterType.From:
                        // Index 1 is chosen when a converter exists. For example, a From option
                        // that already has a StringToBooleanConverter opens with its text boxes
                        // enabled and filled in.
                        DefaultOptions.SelectedIndex = option.FromConverter == null ? 0 : 1;
                        break;
                    case ConverterType.To:
                        DefaultOptions.SelectedIndex = option.ToConverter == null ? 0 : 1;
                        // The To direction hides the case checkbox because the
                        // BooleanToStringConverter built below has no case setting.
                        CaseSensitiveCheckBox.Visible = false;
                        CaseSensitiveLabel.Visible = false;
                        break;
                }
                UpdateDefaultOptions();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The control registers on every load, so the page holds the editor when its OK
            // handler runs.
            Editor.RegisterAdvancedOptionsPropertiesEditor(this);
        }

        protected void OnDefaultOptionsSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDefaultOptions();
        }

        void IAdvancedOptionsPropertiesEditor.UpdateConverter()
        {
            var option = Editor.AdvancedOption;

            switch (option.ConverterType)
            {
                case ConverterType.From:
                    if (DefaultOptions.SelectedIndex != 0)
                    {
                        StringToBooleanConverter sbc = new StringToBooleanConverter();
                        // IgnoreCase takes the checkbox's Checked value, and UpdateDefaultOptions
                        // copies IgnoreCase back into Checked, so the mapping is the same in both
                        // directions.
                        sbc.IgnoreCase = CaseSensitiveCheckBox.Checked;
                        sbc.TrueValue = BooleanTrueOptionTextBox.Text;
                        sbc.FalseValue = BooleanFalseOptionTextBox.Text;
                        // A new option is built rather than the old one being changed. Its culture
                        // is left null and the converter for the other direction is null.
                        option = new AdvancedOption(ConverterType.From, FieldTypeKind.Bool, sbc, null);
                    }
                    else
                    {
                        option = new AdvancedOption(ConverterType.From, FieldTypeKind.Bool, null, null);
                    }
                    break;
                case ConverterType.To:
                    if (DefaultOptions.SelectedIndex != 0)
                    {
                        BooleanToStringConverter bsc = new BooleanToStringConverter();
                        bsc.TrueValue = BooleanTrueOptionTextBox.Text;
                        bsc.FalseValue = BooleanFalseOptionTextBox.Text;
                        option = new AdvancedOption(ConverterType.To, FieldTypeKind.Bool, null, bsc);
                    }
                    else
                    {
                        option = new AdvancedOption(ConverterType.To, FieldTypeKind.Bool, null, null);
                    }
                    break;
            }

            // This replaces the page's option, which the page then serializes as the dialog
            // result.
            Editor.AdvancedOption = option;
        }

        /// <summary>
        /// Index 0 disables the validators along with the inputs, so empty boxes cannot fail
        /// validation. It also sets the converter for the current direction to null on the option
        /// returned by the page.
        /// </summary>
        private void UpdateDefaultOptions()
        {
            if (DefaultOptions.SelectedIndex == 0)
            {
                BooleanTrueOptionTextBox.Enabled = 
                    BooleanFalseOptionTextBox.Enabled = 
                    CaseSensitiveCheckBox.Enabled = 
                    CustomValueTrueValidator.Enabled = 
                    CustomValueFalseValidator.Enabled = false;

                BooleanTrueOptionTextBox.Text = BooleanFalseOptionTextBox.Text = string.Empty;

                var option = Editor.AdvancedOption;
                switch (option.ConverterType)
                {
                    case ConverterType.From:
                        option.FromConverter = null;
                        break;
                    case ConverterType.To:
                        option.ToConverter = null;
                        break;
                }
            }
            else
            {
                BooleanTrueOptionTextBox.Enabled =
                    BooleanFalseOptionTextBox.Enabled =
                    CaseSensitiveCheckBox.Enabled =
                    CustomValueTrueValidator.Enabled =
                    CustomValueFalseValidator.Enabled = true;

                var option = Editor.AdvancedOption;
                switch (option.ConverterType)
                {
                    case ConverterType.From:
                        {
                            // When there is no converter or it is another type, the cast gives
                            // null and the fields keep their current text. For example, switching
                            // from default to custom leaves the boxes empty, because index 0
                            // cleared them.
                            StringToBooleanConverter sbc = option.FromConverter as StringToBooleanConverter;
                            if (sbc != null)
                            {
                                CaseSensitiveCheckBox.Checked = sbc.IgnoreCase;
                                BooleanTrueOptionTextBox.Text = sbc.TrueValue;
                                BooleanFalseOptionTextBox.Text = sbc.FalseValue;
                            }
                        }
                        break;
                    case ConverterType.To:
                        {
                            BooleanToStringConverter bsc = option.ToConverter as BooleanToStringConverter;
                            if (bsc != null)
                            {
                                BooleanTrueOptionTextBox.Text = bsc.TrueValue;
                                BooleanFalseOptionTextBox.Text = bsc.FalseValue;
                            }
                        }
                        break;
                }
            }

        }
    }
}
