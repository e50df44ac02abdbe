using System;
using System.Globalization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The numeric column's decimal digits: with <see cref="DecimalDigits"/> set (0 or more) a number is
    /// shown with that many decimal digits. Used by 039's table views.
    /// </summary>
    public partial class GridNumericColumn
    {
        private int decimalDigits = -1;

        public int DecimalDigits
        {
            get { return this.decimalDigits; }
            set { this.decimalDigits = value; }
        }

        protected override string FormatDataValue(object value)
        {
            if (this.decimalDigits >= 0 && string.IsNullOrEmpty(DataFormatString) && value is IConvertible && !(value is string))
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("F" + this.decimalDigits, CultureInfo.CurrentCulture);
            }
            return base.FormatDataValue(value);
        }
    }
}
