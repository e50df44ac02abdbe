using System;
using System.ComponentModel;
using System.Globalization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a number box writes its number: the placeholder of the number in its patterns and the decimal digits.</summary>
    public class NumberFormat
    {
        public NumberFormat()
        {
            NumericPlaceHolder = "n";
            DecimalDigits = 2;
        }

        public string NumericPlaceHolder { get; set; }

        public int DecimalDigits { get; set; }
    }

    /// <summary>
    /// Number entry: the value is shown with the culture's number format and the set decimal
    /// digits, and read back in that culture; text that is no number, or lies outside MinValue and
    /// MaxValue, clears the value.
    /// </summary>
    [EmbeddedSkin("Input")]
    public partial class RadNumericTextBox : RadInputControl
    {
        private NumberFormat numberFormat;

        public NumberFormat NumberFormat
        {
            get { return numberFormat ?? (numberFormat = new NumberFormat()); }
        }

        public virtual CultureInfo Culture
        {
            get { return GetViewStateValue("Culture", CultureInfo.CurrentCulture); }
            set { ViewState["Culture"] = value; }
        }

        [DefaultValue(null)]
        public virtual double? Value
        {
            get { return (double?)ViewState["Value"]; }
            set { ViewState["Value"] = value; }
        }

        /// <summary>The type DbValue gives the number as; double unless set.</summary>
        public virtual System.Type DataType
        {
            get { return GetViewStateValue("DataType", typeof(double)); }
            set { ViewState["DataType"] = value; }
        }

        /// <summary>
        /// The value as data binding reads and writes it: the number as DataType, or null; null and
        /// DBNull clear it, anything else is taken as a number.
        /// </summary>
        [Bindable(true, BindingDirection.TwoWay)]
        public virtual object DbValue
        {
            get
            {
                double? value = Value;
                return value.HasValue ? Convert.ChangeType(value.Value, DataType, CultureInfo.InvariantCulture) : null;
            }
            set
            {
                Value = value == null || Convert.IsDBNull(value) ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The least number the box takes; text below it clears the value.</summary>
        public virtual double MinValue
        {
            get { return GetViewStateValue("MinValue", double.MinValue); }
            set { ViewState["MinValue"] = value; }
        }

        /// <summary>The greatest number the box takes; text above it clears the value.</summary>
        public virtual double MaxValue
        {
            get { return GetViewStateValue("MaxValue", double.MaxValue); }
            set { ViewState["MaxValue"] = value; }
        }

        public override string Text
        {
            get
            {
                double? value = Value;
                return value.HasValue ? value.Value.ToString("N" + NumberFormat.DecimalDigits.ToString(CultureInfo.InvariantCulture), Culture) : string.Empty;
            }
            set
            {
                double number;
                Value = !string.IsNullOrEmpty(value) && double.TryParse(value, NumberStyles.Number, Culture, out number)
                    && number >= MinValue && number <= MaxValue ? number : (double?)null;
            }
        }
    }
}
