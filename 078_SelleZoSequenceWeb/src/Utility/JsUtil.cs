using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;
namespace SelleZo.Sequence.Web.Utility
{
	/// <summary>
	/// Provides helpers for encoding values as JavaScript literals.
	/// </summary>
	public static class JsUtil
	{

		public static string EncloseJsValueString(this string value)
		{
			return EncloseJsValueString(value, false);
		}

		/// <summary>
		/// Wraps the escaped value in the chosen quote. A null or empty value gives an empty
		/// literal, such as "".
		/// </summary>
		public static string EncloseJsValueString(string value, bool useSingleQuoteChar)
		{
			const char doubleQuote = '"';
			const char singleQuote = '\'';
			char quoteChar = useSingleQuoteChar ? singleQuote : doubleQuote;
			return quoteChar + StringToJsValueString(value, useSingleQuoteChar) + quoteChar;
		}

		public static string StringToJsValueString(string value)
		{
			return StringToJsValueString(value, false);
		}

		/// <summary>
		/// Encodes a string so that it can be used within JavaScript string literal values.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="useSingleQuoteChar"></param>
		/// <returns></returns>
		public static string StringToJsValueString(this string value, bool useSingleQuoteChar)
		{
			// Null and empty both encode to an empty string.
			if (String.IsNullOrEmpty(value))
			{
				return String.Empty;
			}
			const char doubleQuote = '"';
			const char singleQuote = '\'';

			char quoteChar = useSingleQuoteChar ? singleQuote : doubleQuote;

			//Reserve some extra space for escaping characters
			StringBuilder b = null;
			// startIndex and count track the run of plain characters not yet copied to the
			// builder.
			int startIndex = 0;
			int count = 0;

			int length = value.Length;
			for (int index = 0; index < length; index++)
			{
				switch (value[index])
				{
					case '\t':
						if (b == null)
							b = new StringBuilder(value.Length + 5);

						if (count > 0)
							b.Append(value, startIndex, count);

						b.Append("\\t");
						startIndex = index + 1;
						count = 0;

						continue;

					case '\n':
						if (b == null)
							b = new StringBuilder(value.Length + 5);

						if (count > 0)
							b.Append(value, startIndex, count);

						b.Append("\\n");
						startIndex = index + 1;
						count = 0;

						continue;

					case '\r':
						if (b == null)
							b = new StringBuilder(value.Length + 5);

						if (count > 0)
							b.Append(value, startIndex, count);

						b.Append("\\r");
						startIndex = index + 1;
						count = 0;

						continue;

					case '\\':
						if (b == null)
							b = new StringBuilder(value.Length + 5);

						if (count > 0)
							b.Append(value, startIndex, count);

						b.Append(@"\\");

						startIndex = index + 1;
						count = 0;

						continue;
				}

				// Only the active quote character is escaped, so the other one passes through
				// unchanged.
				if (value[index] == quoteChar)
				{
					if (b == null)
						b = new StringBuilder(value.Length + 5);

					if (count > 0)
						b.Append(value, startIndex, count);

					// Only the backslash is appended here. startIndex stays on the quote, so the
					// quote itself is copied with the next run. Example: a"b gives a\"b.
					b.Append(@"\");
					startIndex = index;
					count = 0;
				}

				count++;
			}

			if (b == null)
				return value;

			if (count > 0)
				b.Append(value, startIndex, count);


			return b.ToString();
		}

		/// <summary>
		/// Encodes an <see cref="System.Int32"/> as a JavaScript number string.
		/// </summary>
		public static string Int32ToJsNumberString(int value) {
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Decodes a JavaScript number string to an <see cref="System.Int32"/>.
		/// </summary>
		public static int JsNumberStringToInt32(string value) {
			// Null, empty and unparsable or out-of-range input all give 0, so 0 cannot be told
			// apart from a failed parse.
			if (value == null) {
				return 0;
			}

			// Short-circuit important case
			if (value.Length == 0) {
				return 0;
			}

			int parsedValue;
			if (Int32.TryParse(value, System.Globalization.NumberStyles.Integer,
				System.Globalization.CultureInfo.InvariantCulture, out parsedValue)) {
				return parsedValue;
			}

			// Out of range Int32?
			return 0;
		}

		/// <summary>
		/// Encodes a <see cref="System.Double"/> as a JavaScript number string.
		/// </summary>
		public static string DoubleToJsNumberString(double value) {
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Decodes a JavaScript number string to a <see cref="System.Double"/>.
		/// </summary>
		public static double JsNumberStringToDouble(string value) {
			// As with the integer version, failures give 0.
			if (value == null) {
				return 0;
			}

			// Short-circuit important case
			if (value.Length == 0) {
				return 0;
			}

			double parsedValue;
			if (Double.TryParse(value, System.Globalization.NumberStyles.Float,
				System.Globalization.CultureInfo.InvariantCulture, out parsedValue)) {
				return parsedValue;
			}

			// Out of range Double?
			return 0;
		}

		/// <summary>
		/// Encodes any <see cref="System.Enum"/> as a JavaScript number string.
		/// </summary>
		public static string EnumToJsNumberString(Enum value) {
			// Converting to UInt32 throws OverflowException for negative values and for values
			// above uint.MaxValue.
			return Convert.ToUInt32(value).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the value of an <see cref="System.Enum"/> as a string,
		/// suitable for enqueueing during registration of a client script behavior.  (As opposed to a number.)
		/// </summary>
		public static string EnumToJsString(Enum value) {
			return value.ToString();
		}

		/// <summary>
		/// Provides a convenient way to normalize
		/// a <see cref="System.Boolean"/> value into the correct
		/// JavaScript string rendering.
		/// </summary>
		public static string BooleanToJsBooleanString(bool value) {
			return value ? "true" : "false";
		}
	}
}
