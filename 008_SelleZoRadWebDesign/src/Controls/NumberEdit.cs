using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design.HtmlChart.WizardForm
{
    /// <summary>
    /// A text box of the chart and gauge wizards that takes a number: keys other than digits, the
    /// decimal separator (where <see cref="AllowDecimal"/>) and the minus sign (where
    /// <see cref="AllowNegative"/>) are refused. <see cref="DecimalValue"/> is the text as a
    /// number, null for an empty or unreadable text; setting null empties the text.
    /// </summary>
    public class NumberEdit : TextBox
    {
        [DefaultValue(true)]
        public bool AllowDecimal { get; set; }

        [DefaultValue(true)]
        public bool AllowNegative { get; set; }

        public NumberEdit()
        {
            AllowDecimal = true;
            AllowNegative = true;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal? DecimalValue
        {
            get
            {
                decimal value;
                if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
                {
                    return value;
                }
                return null;
            }
            set { Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            string key = e.KeyChar.ToString();
            bool allowed = char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar)
                || (AllowDecimal && key == format.NumberDecimalSeparator && !Text.Contains(format.NumberDecimalSeparator))
                || (AllowNegative && key == format.NegativeSign && SelectionStart == 0 && !Text.StartsWith(format.NegativeSign));
            if (!allowed)
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
