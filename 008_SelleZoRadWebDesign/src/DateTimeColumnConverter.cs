/*
 * Handles date/time columns by inheriting GetTemplateColumn from BoundColumnConverter and
 * replacing only the markup. Display uses an asp Label bound with Eval. Editing uses a telerik
 * date input or picker chosen from PickerType and bound two ways through DbSelectedDate.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Text;

using SelleZo.Rad.Web.UI;  

namespace SelleZo.Rad.Web.Design
{
    public class DateTimeColumnConverter : BoundColumnConverter
    {
        public DateTimeColumnConverter(GridDateTimeColumn column)
            : base(column)
        { }

        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            StringBuilder markup = new StringBuilder();
            // These defaults describe the display template, and they are replaced only for the
            // edit template.
            string controlType = "Label";
            string prefix = "asp";

            if (isEditTemplate)
            {
                // PickerType None still gives a RadDateInput, and any value not listed falls back
                // to RadDatePicker.
                switch (DateTimeColumn.PickerType)
                {
                    case GridDateTimeColumnPickerType.None:
                        controlType = "RadDateInput";
                        break;
                    case GridDateTimeColumnPickerType.DatePicker:
                        controlType = "RadDatePicker";
                        break;
                    case GridDateTimeColumnPickerType.TimePicker:
                        controlType = "RadTimePicker";
                        break;
                    case GridDateTimeColumnPickerType.DateTimePicker:
                        controlType = "RadDateTimePicker";
                        break;
                    default:
                        controlType = "RadDatePicker";
                        break;
                }

                // Every edit control here is a telerik control, so the tag prefix changes along
                // with it.
                prefix = "telerik";
            }

            markup.AppendFormat("<{0}:", prefix);
            markup.Append(controlType);
            markup.Append(" runat=\"server\"");

            string dataField = DateTimeColumn.DataField;

            if (dataField.Length > 0)
            {
                if (!isEditTemplate)
                {
                    markup.Append(" ID=\"");
                    markup.Append(dataField + "Label");
                    markup.Append("\"");

                    markup.Append(" Text='<%# Eval(\"");
                }
                else
                {
                    markup.Append(" ID=\"");
                    // The edit ID is the data field plus the chosen control type. For example,
                    // DataField "Due" with DatePicker gives ID="DueRadDatePicker".
                    markup.Append(dataField + controlType);
                    markup.Append("\"");

                    // Pickers bind through DbSelectedDate rather than Text, and unlike the bound
                    // converter no DataFormatString is passed.
                    markup.Append(" DbSelectedDate='<%# Bind(\"");
                }

                markup.Append(dataField);
                markup.Append("\""); // Concludes the Eval( or Bind(
                markup.Append(") %>'");
            }

            // The closing tag reuses the same prefix, so the opening and closing tags match.
            markup.AppendFormat("></{0}:", prefix);
            markup.Append(controlType);
            markup.Append(">");

            return markup.ToString();
        }

        /// <summary>
        /// The cast holds because the constructor accepts only a GridDateTimeColumn.
        /// </summary>
        protected GridDateTimeColumn DateTimeColumn
        {
            get { return (GridDateTimeColumn)Column; }
        }
    }
}
