/*
 * Bound column item for date and time columns that also tracks the picker type.
 * BoundColumnItem.GetTemplateColumn calls the virtual GetTemplateContent, so this override decides
 * the markup. Display mode gets a Label bound with Eval, and edit mode gets a date input or picker
 * control bound through DbSelectedDate.
 */
using System.Text;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class DateTimeColumnItem : BoundColumnItem
    {
        private GridDateTimeColumnPickerType _pickerType;

        public DateTimeColumnItem(GridDateTimeColumn runtimeColumn) : base(runtimeColumn)
        {
            // Points the shared field at the same column object the base constructor already
            // stored.
            this.runtimeColumn = runtimeColumn;
        }

        protected override string GetDefaultHeaderText()
        {
            // DataField is still null while the base constructor runs, so the first label is
            // "DateTime Column".
            if (!string.IsNullOrEmpty(this.DataField))
            {
                return this.DataField;
            }
            return "DateTime Column";
        }

        public GridDateTimeColumnPickerType PickerType
        {
            get
            {
                return this._pickerType;
            }
            set
            {
                this._pickerType = value;
            }
        }

        protected override string GetTemplateContent(bool editMode)
        {
            StringBuilder lblBuilder = new StringBuilder();
            string controlType = "Label";
            string tagPrefix = "asp";
            if (editMode)
            {
                // Picker types map to controls as follows: None to RadDateInput, DatePicker to
                // RadDatePicker, TimePicker to RadTimePicker and DateTimePicker to
                // RadDateTimePicker. Any other value falls back to RadDatePicker. Edit controls
                // use the telerik tag prefix, while the display Label uses asp.
                switch (this._pickerType)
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
                tagPrefix = "telerik";
            }
            lblBuilder.AppendFormat("<{0}:", tagPrefix);
            lblBuilder.Append(controlType);
            lblBuilder.Append(" runat=\"server\"");
            string fieldName = ((GridBoundColumn)RuntimeColumn).DataField;
            if (fieldName.Length != 0)
            {
                if (!editMode)
                {
                    lblBuilder.Append(" ID=\"");
                    lblBuilder.Append(fieldName + "Label");
                    lblBuilder.Append("\"");
                    lblBuilder.Append(" Text='<%# Eval(\"");
                }
                else
                {
                    lblBuilder.Append(" ID=\"");
                    // The ID joins field name and control. For example, field "OrderDate" with
                    // DatePicker gives ID "OrderDateRadDatePicker" and DbSelectedDate='<%#
                    // Bind("OrderDate") %>'.
                    lblBuilder.Append(fieldName + controlType);
                    lblBuilder.Append("\"");
                    lblBuilder.Append(" DbSelectedDate='<%# Bind(\"");
                }
                lblBuilder.Append(fieldName);
                lblBuilder.Append("\"");
                // Unlike the bound column markup, no DataFormatString is passed to Eval or Bind
                // here.
                lblBuilder.Append(") %>'");
            }

            lblBuilder.AppendFormat("></{0}:", tagPrefix);
            lblBuilder.Append(controlType);
            lblBuilder.Append(">");
            return lblBuilder.ToString();
        }

        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();
            this._pickerType = ((GridDateTimeColumn)RuntimeColumn).PickerType;
            this.UpdateDisplayText();
        }

        public override void SaveColumnInfo()
        {
            // The base writes the bound column settings first, then the picker type is stored on
            // the same runtime column.
            base.SaveColumnInfo();
            ((GridDateTimeColumn)RuntimeColumn).PickerType = this._pickerType;
        }
    }
}
