/*
 * Converter driven by a parameter string of the form "to;from". ConvertTo evaluates the part
 * before the first semicolon with SqExpressionBuilder, and ConvertFrom evaluates the part after
 * it, both with the owner control and the value or values as inputs. The single-value methods
 * delegate to the multi-value ones. The culture argument is not used.
 */
using System;
using System.Globalization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Compilation;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
	public sealed class ExpressionValueConverter: IValueConverter,IMultiValueConverter
	{

        #region Public Instance Methods

        public object ConvertTo(object value, Type targetType, object parameter, CultureInfo culture, Control owner)
		{
			// The single value is wrapped so the expression sees a one-element array.
			return this.ConvertTo(new object[]{value}, targetType, parameter, culture, owner);
		}

		public object ConvertFrom(object value, Type targetType, object parameter, CultureInfo culture, Control owner)
		{
            object[] values = this.ConvertFrom(value, new Type[] { targetType }, parameter, culture, owner);
            
            // A null or empty result falls back to the target type's default from TypeUtil.
            if (values != null && values.Length > 0)
                return values[0];
            else
                return TypeUtil.GetDefaultValue(targetType);
		}

		public object ConvertTo(object[] values, Type targetType, object parameter, CultureInfo culture, Control owner)
		{
            String converterString = parameter as String;
            if (!String.IsNullOrEmpty(converterString))
			{
				// Only the first semicolon splits the string. Example: "a;b;c" gives "a" for
				// ConvertTo and "b;c" for ConvertFrom.
				int semicolonIndex = converterString.IndexOf(';');

				if (semicolonIndex != -1)
				{
					String convertToString = converterString.Substring(0, semicolonIndex);

                    return new SqExpressionBuilder().EvaluateExpression(convertToString, owner, values);
				}
			}

            // Reached when the parameter is not a string, is empty or has no semicolon.
            return null;
        }

        public object[] ConvertFrom(object value, Type[] targetTypes, object parameter, CultureInfo culture, Control owner)
		{
			// A null value returns null without evaluating anything.
			if (value != null)
			{
                String converterString = parameter as String;
                if (!String.IsNullOrEmpty(converterString))
				{
					int semicolonIndex = converterString.IndexOf(';');

					if (semicolonIndex != -1)
					{
						String convertFromString = converterString.Substring(semicolonIndex + 1);

                        // An object array result is used as is; with a single target type any other
                        // non-null result is wrapped in a one-element array, otherwise it becomes null.
                        object result = new SqExpressionBuilder().EvaluateExpression( convertFromString, owner, value);
                        if (result == null || result is object[] || targetTypes == null || targetTypes.Length != 1)
                            return result as object[];
                        return new object[] { result };
					}
				}
			}

			return null;
		}

		#endregion
	}
}
