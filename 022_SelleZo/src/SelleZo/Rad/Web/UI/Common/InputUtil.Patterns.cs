/*
 * Builds a culture's number patterns for the client's number box. The NumberFormatInfo pattern
 * values index fixed tables of templates, and Fill then replaces the template's markers with the
 * placeholder, the culture's symbol and its negative sign.
 */
using System.Globalization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The patterns a culture writes positive and negative numbers, currency amounts and percents
    /// in, with the number as the given placeholder ("n" gives "$n", "-$n", "n %" ...), as the
    /// client's number box takes them.
    /// </summary>
    internal static partial class InputUtil
    {
        /// <summary>
        /// Each table is indexed by the matching NumberFormatInfo pattern value, so the order of
        /// the entries must follow that numbering; an index outside a table throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] CurrencyPositive = { "$n", "n$", "$ n", "n $" };
        private static readonly string[] CurrencyNegative = { "($n)", "-$n", "$-n", "$n-", "(n$)", "-n$", "n-$", "n$-", "-n $", "-$ n", "n $-", "$ n-", "$ -n", "n- $", "($ n)", "(n $)" };
        private static readonly string[] PercentPositive = { "n %", "n%", "%n", "% n" };
        private static readonly string[] PercentNegative = { "-n %", "-n%", "-%n", "%-n", "%n-", "n-%", "n%-", "-% n", "n %-", "% n-", "% -n", "n- %" };
        private static readonly string[] NumberNegative = { "(n)", "-n", "- n", "n-", "n -" };

        public static string ToStringCurrencyPositivePattern(CultureInfo culture, string placeholder)
        {
            NumberFormatInfo info = culture.NumberFormat;
            return Fill(CurrencyPositive[info.CurrencyPositivePattern], placeholder, info.CurrencySymbol, info.NegativeSign);
        }

        public static string ToStringCurrencyNegativePattern(CultureInfo culture, string placeholder)
        {
            NumberFormatInfo info = culture.NumberFormat;
            // Example: with CurrencyNegativePattern 8, CurrencySymbol "kr", NegativeSign "-" and
            // placeholder "{0}", the template "-n $" becomes "-{0} kr".
            return Fill(CurrencyNegative[info.CurrencyNegativePattern], placeholder, info.CurrencySymbol, info.NegativeSign);
        }

        public static string ToStringPercentPositivePattern(CultureInfo culture, string placeholder)
        {
            NumberFormatInfo info = culture.NumberFormat;
            return Fill(PercentPositive[info.PercentPositivePattern], placeholder, info.PercentSymbol, info.NegativeSign);
        }

        public static string ToStringPercentNegativePattern(CultureInfo culture, string placeholder)
        {
            NumberFormatInfo info = culture.NumberFormat;
            return Fill(PercentNegative[info.PercentNegativePattern], placeholder, info.PercentSymbol, info.NegativeSign);
        }

        public static string ToStringNumberPositivePattern(string placeholder)
        {
            // NumberFormatInfo has no pattern for positive numbers, so the placeholder is returned
            // as it is.
            return placeholder;
        }

        public static string ToStringNumberNegativePattern(CultureInfo culture, string placeholder)
        {
            NumberFormatInfo info = culture.NumberFormat;
            // Plain numbers have no symbol, so any '$' or '%' in these templates would become
            // empty; the templates contain neither.
            return Fill(NumberNegative[info.NumberNegativePattern], placeholder, string.Empty, info.NegativeSign);
        }

        /// <summary>Puts the placeholder, the symbol and the negative sign into a pattern of "n", "$" or "%" and "-".</summary>
        private static string Fill(string pattern, string placeholder, string symbol, string negativeSign)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Fill walks only the template, so characters in the placeholder or the symbol, even
            // an 'n', are never replaced again.
            foreach (char c in pattern)
            {
                switch (c)
                {
                    case 'n': result.Append(placeholder); break;
                    case '$':
                    // Currency and percent templates share one symbol slot: '$' and '%' both
                    // become the symbol passed in.
                    case '%': result.Append(symbol); break;
                    case '-': result.Append(negativeSign); break;
                    // Spaces and parentheses are copied unchanged.
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }
    }
}
