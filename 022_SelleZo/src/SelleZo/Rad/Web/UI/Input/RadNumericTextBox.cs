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
    /// digits, and read back in that culture; text that is no number clears the value.
    /// </summary>
    [EmbeddedSkin("Input")]
    public class RadNumericTextBox : RadInputControl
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
                Value = !string.IsNullOrEmpty(value) && double.TryParse(value, NumberStyles.Number, Culture, out number) ? number : (double?)null;
            }
        }
    }
}
