/*
 * Declares converting several values to one target type and one value back into several typed
 * values, given a parameter, culture and owner control.
 */
using System;
using System.Globalization;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI;

public interface IMultiValueConverter
{
	object ConvertTo(object[] values, Type targetType, object parameter, CultureInfo culture, Control owner);
	object[] ConvertFrom(object value, Type[] targetTypes, object parameter, CultureInfo culture, Control owner);
}
