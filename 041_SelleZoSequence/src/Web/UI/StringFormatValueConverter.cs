/*
 * One-way formatting converter. ConvertTo formats the values with String.Format in the given
 * culture, using the parameter as the format string; both ConvertFrom methods throw NotSupported.
 * targetType is ignored.
 */
using System;
using System.Globalization;
using System.Text;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    public sealed class StringFormatValueConverter : IValueConverter, IMultiValueConverter
	{
		#region Public Instance Methods

		public object ConvertTo(object value, Type targetType,
		                         object parameter, CultureInfo culture, Control owner)
		{
			return this.ConvertTo(new object[] {value}, targetType, parameter, culture, owner);
		}

		public object ConvertFrom(object value, Type targetType, object
			parameter, CultureInfo culture, Control owner)
		{
			throw ThrowUtil.NotSupportedException();
		}

		public object ConvertTo(object[] values, Type targetType,
		                         object parameter, CultureInfo culture, Control owner)
		{
			try
			{
				string format = parameter == null ? null : parameter.ToString();

				// With no format, one placeholder is built per value, concatenating them. Example:
				// three values give "{0}{1}{2}".
				if (String.IsNullOrEmpty(format))
				{
					StringBuilder formatBuilder = new StringBuilder();
					for (int i = 0; i < values.Length; i++)
						formatBuilder.Append("{" + i + "}");

					format = formatBuilder.ToString();
				}

				// Any exception, such as a malformed format or an index beyond the values, is
				// caught and gives null.
				return String.Format(culture, format, values);
			}
			catch
			{
				return null;
			}
		}

		public object[] ConvertFrom(object value, Type[] targetTypes,
		                             object parameter, CultureInfo culture, Control owner)
		{
			throw ThrowUtil.NotSupportedException();
		}
		#endregion
	}
}
