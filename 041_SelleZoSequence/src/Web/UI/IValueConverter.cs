/*
 * Declares converting one value to and from a target type, given a parameter, culture and owner
 * control.
 */
using System;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI;

public interface IValueConverter
{
	object ConvertTo(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture, Control owner);
	object ConvertFrom(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture, Control owner);
}
