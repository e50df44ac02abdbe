using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace SelleZo.Rad.Charting
{
    /// <summary>
    /// A text box of the chart wizard that takes a number: keys other than digits, sign and the
    /// decimal separator are refused, and <see cref="NumberValue"/> reads and writes the text as a
    /// float (0 for an empty or unreadable text).
    /// </summary>
    public class NumberTextBox : TextBox
    {
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float NumberValue
        {
            get
            {
                float value;
                return float.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : 0f;
            }
            set { Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            string key = e.KeyChar.ToString();
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar)
                && key != format.NumberDecimalSeparator && key != format.NegativeSign)
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
