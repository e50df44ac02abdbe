/*
 * Edits how a date, date-time or time field is converted to or from text, offering three choices:
 * default options, a standard format from a drop-down, or a custom format string. The control
 * registers itself with the hosting page in OnLoad. On the first request, UpdateDefaultOptions
 * reads the page's current AdvancedOption to set the radio buttons. Every prerender fills the
 * "e.g." hints from a fixed sample value. UpdateConverter does the reverse of
 * UpdateDefaultOptions: it reads the radio buttons, drop-down and text box and replaces the page's
 * AdvancedOption with a new one that carries the chosen converter.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Files;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    /// <summary>
    /// All state lives in the hosting page's AdvancedOption and in the child controls' view state;
    /// the control keeps no fields of its own besides the child controls.
    /// </summary>
    public class DateAndTimeAdvancedOptions : SelleZo.Sequence.Design.Web.UI.SequenceUserControl, IAdvancedOptionsPropertiesEditor
    {
        protected RadioButton DefaultOptionsRadioButton;
        protected Label DefaultOptionsLabel;
        protected RadioButton StandardFormatRadioButton;
        protected DropDownList StandardFormatDropDownList;
        protected RadioButton CustomValueRadioButton;
        protected Label CustomValueLabel;
        protected TextBox CustomValueTextBox;

        /// <summary>
        /// The cast throws InvalidCastException if the control is placed on a page that does not
        /// implement IAdvancedOptionsEditor. Every read goes back to the page, so it always sees
        /// the latest AdvancedOption, including one replaced by UpdateConverter.
        /// </summary>
        IAdvancedOptionsEditor Editor { get { return (IAdvancedOptionsEditor)Page; } }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Registration happens on every request, postbacks included, so the page can reach
            // UpdateConverter on the request that saves.
            Editor.RegisterAdvancedOptionsPropertiesEditor(this);
        }

        /// <summary>
        /// The sample text and the drop-down items are computed on every request, because they
        /// depend on the option's FieldTypeKind and Culture. The drop-down is only bound on the
        /// first request; after that its items come back from view state.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            string sampleValue = null;
            string sampleCustomFormat = null;
            // The drop-down's DataSource is normally null here, so the switch below builds the
            // item list. A non-null source is kept as it is.
            var standardFormatDataSource = StandardFormatDropDownList.DataSource;

            switch (Editor.AdvancedOption.FieldTypeKind)
            {
                case SelleZo.Sequence.Files.Data.FieldTypeKind.DateTime:
                case SelleZo.Sequence.Files.Data.FieldTypeKind.Date:
                    {
                        // This fixed sample instant is rendered through each standard format. The
                        // item text therefore shows what that format produces in the option's
                        // culture.
                        var date = new DateTime(2017, 9, 24, 14, 47, 13, 500);
                        var converter = new DateTimeToStringConverter();
                        // The lambda reuses one converter and sets its StandardFormat before each
                        // call. Each call therefore formats with the format passed in, and calls
                        // must not overlap.
                        Func<StandardDateTimeFormat, string> getSampleDate = format =>
                        {
                            converter.StandardFormat = format;
                            return converter.Convert(date, Editor.AdvancedOption.FieldTypeKind, Editor.AdvancedOption.Culture);
                        };
                        // The hint next to "default options" shows the sample in
                        // InvariantDateTimeFormat.
                        sampleValue = getSampleDate(StandardDateTimeFormat.InvariantDateTimeFormat);
                        sampleCustomFormat = @"yyyy/MM/dd h:mm:ss";

                        // Each enum member becomes an item whose Text is the culture-specific
                        // pattern plus the sample in brackets, and whose Value is the member's
                        // integer. For example, a member with value 3 gives Value 3, and
                        // UpdateConverter later parses "3" back and casts it to the enum.
                        if (standardFormatDataSource == null)
                        {
                            standardFormatDataSource = Enum.GetValues(typeof(StandardDateTimeFormat))
                                                           .Cast<StandardDateTimeFormat>()
                                                           .Select(format =>
                                                           new
                                                           {
                                                               Text = format.GetRealFormat(Editor.AdvancedOption.Culture.DateTimeFormat) + " (" + getSampleDate(format) + ")",
                                                               Value = (int)format
                                                           });
                        }
                    }
                    break;
                case SelleZo.Sequence.Files.Data.FieldTypeKind.Time:
                    {
                        var time = new TimeSpan(14, 50, 13, 500);
                        var converter = new TimeSpanToStringConverter();
                        Func<StandardTimeSpanFormat, string> getSampleTime = format =>
                        {
                            converter.StandardFormat = format;
                            return converter.Convert(time, Editor.AdvancedOption.FieldTypeKind, Editor.AdvancedOption.Culture);
                        };
                        // For time fields, the default hint uses FullTimeSpanFormat, and the item
                        // texts use GetRealFormat without a culture.
                        sampleValue = getSampleTime(StandardTimeSpanFormat.FullTimeSpanFormat);
                        sampleCustomFormat = @"h:mm:ss tt";

                        if (standardFormatDataSource == null)
                        {
                            standardFormatDataSource = Enum.GetValues(typeof(StandardTimeSpanFormat))
                                                           .Cast<StandardTimeSpanFormat>()
                                                           .Select(format =>
                                                           new
                                                           {
                                                               Text = format.GetRealFormat() + " (" + getSampleTime(format) + ")",
                                                               Value = (int)format
                                                           });
                        }
                    }
                    break;
            }

            // Binding only on the first request keeps the user's drop-down selection across
            // postbacks. UpdateDefaultOptions must run after DataBind, because it sets
            // SelectedValue, which must match an item that exists.
            if (!IsPostBack)
            {
                StandardFormatDropDownList.DataSource = standardFormatDataSource;
                StandardFormatDropDownList.DataTextField = "Text";
                StandardFormatDropDownList.DataValueField = "Value";
                StandardFormatDropDownList.DataBind();

                UpdateDefaultOptions();
            }

            // If FieldTypeKind is none of Date, DateTime or Time, both samples stay null and the
            // labels show just the prefix.
            DefaultOptionsLabel.Text = "e.g. " + sampleValue;
            CustomValueLabel.Text = "e.g. " + sampleCustomFormat;
        }

        /// <summary>
        /// Choosing defaults disables both inputs and clears any custom text, so a stale custom
        /// format is not kept.
        /// </summary>
        protected void OnDefaultOptionsRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            StandardFormatDropDownList.Enabled = false;
            CustomValueTextBox.Enabled = false;
            CustomValueTextBox.Text = String.Empty;
        }

        /// <summary>
        /// The custom text is cleared here as well; only the drop-down's selection stays.
        /// </summary>
        protected void OnStandardFormatRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            StandardFormatDropDownList.Enabled = true;
            CustomValueTextBox.Enabled = false;
            CustomValueTextBox.Text = String.Empty;
        }

        /// <summary>
        /// The drop-down keeps its selection while disabled. UpdateConverter ignores it because
        /// CustomValueRadioButton is checked.
        /// </summary>
        protected void OnCustomValueRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            StandardFormatDropDownList.Enabled = false;
            CustomValueTextBox.Enabled = true;
        }

        /// <summary>
        /// Rebuilds Editor.AdvancedOption from the current inputs. The option is replaced rather
        /// than changed in place; FieldTypeKind and Culture are carried over. A From option takes a
        /// string-to-value converter in the third constructor argument, and a To option takes a
        /// value-to-string converter in the fourth. The other slot is always null.
        /// </summary>
        void IAdvancedOptionsPropertiesEditor.UpdateConverter()
        {
            switch (Editor.AdvancedOption.ConverterType)
            {
                case ConverterType.From:
                    {
                        IFromFieldValueConverter<string> converter = null;

                        // With defaults chosen, the else branch stores an option whose converters
                        // are both null. UpdateDefaultOptions reads that null back as "default
                        // options".
                        if (!DefaultOptionsRadioButton.Checked)
                        {
                            switch (Editor.AdvancedOption.FieldTypeKind)
                            {
                                case FieldTypeKind.DateTime:
                                case FieldTypeKind.Date:
                                    converter = new StringToDateTimeConverter();

                                    // Custom wins over standard. If neither radio button is
                                    // checked, the converter is created with no format set.
                                    if (CustomValueRadioButton.Checked)
                                    {
                                        ((StringToDateTimeConverter)converter).CustomFormat = CustomValueTextBox.Text;
                                    }
                                    else if (StandardFormatRadioButton.Checked)
                                    {
                                        // SelectedValue holds the enum integer written by the
                                        // binding in OnPreRender. Int32.Parse throws if nothing is
                                        // selected.
                                        var format = Int32.Parse(StandardFormatDropDownList.SelectedValue);
                                        ((StringToDateTimeConverter)converter).StandardFormat = (StandardDateTimeFormat)format;
                                    }
                                    break;
                                case FieldTypeKind.Time:
                                    converter = new StringToTimeSpanConverter();

                                    if (CustomValueRadioButton.Checked)
                                    {
                                        ((StringToTimeSpanConverter)converter).CustomFormat = CustomValueTextBox.Text;
                                    }
                                    else if (StandardFormatRadioButton.Checked)
                                    {
                                        var format = Int32.Parse(StandardFormatDropDownList.SelectedValue);
                                        ((StringToTimeSpanConverter)converter).StandardFormat = (StandardTimeSpanFormat)format;
                                    }
                                    break;
                            }

                            // If FieldTypeKind is not a date or time kind, converter is still null
                            // here, so the result matches the default-options branch.
                            Editor.AdvancedOption = new AdvancedOption(ConverterType.From,
                                                                       Editor.AdvancedOption.FieldTypeKind,
                                                                       converter,
                                                                       null,
                                                                       Editor.AdvancedOption.Culture);
                        }
                        else
                        {
                            Editor.AdvancedOption = new AdvancedOption(ConverterType.From,
                                                                       Editor.AdvancedOption.FieldTypeKind,
                                                                       null,
                                                                       null,
                                                                       Editor.AdvancedOption.Culture);
                        }
                    }
                    break;
                case ConverterType.To:
                    {
                        // Mirrors the From branch, using the value-to-string converter types.
                        IToFieldValueConverter<string> converter = null;

                        if (!DefaultOptionsRadioButton.Checked)
                        {
                            switch (Editor.AdvancedOption.FieldTypeKind)
                            {
                                case FieldTypeKind.DateTime:
                                case FieldTypeKind.Date:
                                    converter = new DateTimeToStringConverter();

                                    if (CustomValueRadioButton.Checked)
                                    {
                                        ((DateTimeToStringConverter)converter).CustomFormat = CustomValueTextBox.Text;
                                    }
                                    else if (StandardFormatRadioButton.Checked)
                                    {
                                        var format = Int32.Parse(StandardFormatDropDownList.SelectedValue);
                                        ((DateTimeToStringConverter)converter).StandardFormat = (StandardDateTimeFormat)format;
                                    }
                                    break;
                                case FieldTypeKind.Time:
                                    converter = new TimeSpanToStringConverter();

                                    if (CustomValueRadioButton.Checked)
                                    {
                                        ((TimeSpanToStringConverter)converter).CustomFormat = CustomValueTextBox.Text;
                                    }
                                    else if (StandardFormatRadioButton.Checked)
                                    {
                                        var format = Int32.Parse(StandardFormatDropDownList.SelectedValue);
                                        ((TimeSpanToStringConverter)converter).StandardFormat = (StandardTimeSpanFormat)format;
                                    }
                                    break;
                            }

                            // The converter goes in the fourth argument because this is a To
                            // option.
                            Editor.AdvancedOption = new AdvancedOption(ConverterType.To,
                                                                       Editor.AdvancedOption.FieldTypeKind,
                                                                       null,
                                                                       converter,
                                                                       Editor.AdvancedOption.Culture);
                        }
                        else
                        {
                            Editor.AdvancedOption = new AdvancedOption(ConverterType.To,
                                                                       Editor.AdvancedOption.FieldTypeKind,
                                                                       null,
                                                                       null,
                                                                       Editor.AdvancedOption.Culture);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the radio buttons and inputs from the page's existing AdvancedOption. It only runs
        /// on the first request, from OnPreRender, after the drop-down is bound.
        /// </summary>
        void UpdateDefaultOptions()
        {
            switch (Editor.AdvancedOption.ConverterType)
            {
                case ConverterType.From:
                    {
                        var converter = Editor.AdvancedOption.FromConverter;
                        var customFormat = String.Empty;

                        // The custom format is read before choosing a branch. The cast depends on
                        // FieldTypeKind, and a converter of the other type yields null through the
                        // ?. operator.
                        customFormat = ((Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.DateTime || Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.Date) 
                            ? (converter as StringToDateTimeConverter)?.CustomFormat 
                            : (converter as StringToTimeSpanConverter)?.CustomFormat);

                        // A null converter means default options. Otherwise a non-null
                        // StandardFormat means standard format, and anything else means custom. So
                        // a converter with both StandardFormat and CustomFormat set shows as
                        // standard.
                        if (converter == null)
                        {
                            DefaultOptionsRadioButton.Checked = true; //use default options
                            StandardFormatDropDownList.Enabled = false;
                            CustomValueTextBox.Enabled = false;
                        }
                        else if (((converter as StringToDateTimeConverter)?.StandardFormat != null)
                            || ((converter as StringToTimeSpanConverter)?.StandardFormat != null))
                        {
                            StandardFormatRadioButton.Checked = true; //use standard format
                            StandardFormatDropDownList.Enabled = true;
                            CustomValueTextBox.Enabled = false;
                            // Selects the item whose value is the enum integer, in the same form
                            // that OnPreRender bound and UpdateConverter parses.
                            StandardFormatDropDownList.SelectedValue = (Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.DateTime ||Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.Date)
                                ? ((int)(converter as StringToDateTimeConverter)?.StandardFormat.Value).ToString()
                                : ((int)(converter as StringToTimeSpanConverter)?.StandardFormat.Value).ToString();
                        }
                        else //use custom format
                        {
                            CustomValueRadioButton.Checked = true;
                            StandardFormatDropDownList.Enabled = false;
                            CustomValueTextBox.Enabled = true;
                            // customFormat may be null here, which leaves the text box empty.
                            CustomValueTextBox.Text = customFormat;
                        }
                    }
                    break;
                case ConverterType.To:
                    {
                        var converter = Editor.AdvancedOption.ToConverter;
                        var customFormat = String.Empty;

                        customFormat = ((Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.DateTime || Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.Date) 
                            ? (converter as DateTimeToStringConverter)?.CustomFormat 
                            : (converter as TimeSpanToStringConverter)?.CustomFormat);

                        // Same three-way choice as the From branch, using the To converter types.
                        if (converter == null)
                        {
                            DefaultOptionsRadioButton.Checked = true;
                            StandardFormatDropDownList.Enabled = false;
                            CustomValueTextBox.Enabled = false;
                        }
                        else if (((converter as DateTimeToStringConverter)?.StandardFormat != null)
                            || ((converter as TimeSpanToStringConverter)?.StandardFormat != null))
                        {
                            StandardFormatRadioButton.Checked = true;
                            StandardFormatDropDownList.Enabled = true;
                            CustomValueTextBox.Enabled = false;
                            StandardFormatDropDownList.SelectedValue = (Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.DateTime ||Editor.AdvancedOption.FieldTypeKind == FieldTypeKind.Date)
                                ? ((int)(converter as DateTimeToStringConverter)?.StandardFormat.Value).ToString()
                                : ((int)(converter as TimeSpanToStringConverter)?.StandardFormat.Value).ToString();
                        }
                        else
                        {
                            CustomValueRadioButton.Checked = true;
                            StandardFormatDropDownList.Enabled = false;
                            CustomValueTextBox.Enabled = true;
                            CustomValueTextBox.Text = customFormat;
                        }
                    }
                    break;
            }
        }
    }
}
