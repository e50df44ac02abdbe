/*
 * Multi-value converter that joins values into one separated string and splits such a string back
 * into typed values. The parameter is the separator, and TypeUtil does each conversion; any
 * failure throws.
 */
using System;
using System.Globalization;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
	public sealed class StringConcatJoinMultiValueConverter : IMultiValueConverter
	{

        #region Public Instance Methods

        public object ConvertTo(object[] values, Type targetType, object parameter, CultureInfo culture, Control owner)
		{
            String separator = parameter as String;
            // A parameter that is not a string, or is empty, gives a single space.
            if (String.IsNullOrEmpty(separator))
				separator = " ";

			// values must not be null.
			String[] formattedValues = new String[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				object value;
				if(!TypeUtil.TryConvertValue(values[i], typeof(String), out value))
					throw ThrowUtilEx.WebBindingsCouldNotConvertValueToType(values[i], typeof(String));
					
				formattedValues[i] = (String)value;
			}

			// Example: values {1, "a"} with parameter "," give "1,a".
			String result = String.Join(separator, formattedValues);

			object returnValue; 
			// String targets skip the second conversion; other targets must be reachable from the
			// joined string.
			if(targetType != typeof(String))
			{
				if(!TypeUtil.TryConvertValue(result, targetType, out returnValue))
					throw ThrowUtilEx.WebBindingsCouldNotConvertValueToType(result, targetType);
			}								
			else
			{
				returnValue = result;
			}
			
			return returnValue;
		}

		public object[] ConvertFrom(object value, Type[] targetTypes, object parameter, CultureInfo culture, Control owner)
		{
			object[] returnValues = null;
			
			String separator = parameter as String;
            if (String.IsNullOrEmpty(separator))
				separator = " ";
			
			object result;	
			// Strings are used directly; anything else must convert to a string first.
			if(value is String)
			{
				result = value;
			}
			else
			{
				if(!TypeUtil.TryConvertValue(value, typeof(String), out result))
					throw ThrowUtilEx.WebBindingsCouldNotConvertValueToType(value, typeof(String));
			}
				
			// A null string returns null, not an array of defaults.
			if (result != null)
			{
				returnValues = new object[targetTypes.Length];
				// StringSplitOptions.None keeps empty parts so positions line up with targetTypes.
				String[] splitted = ((String)result).Split(new String[]{separator}, StringSplitOptions.None);
				
				for (int i = 0; i < targetTypes.Length;i ++)
				{
					// Example: "1,,3" with three Int32 targets gives [1, default, 3]. Missing
					// trailing parts also take the default, and extra parts are ignored.
					if(i >= splitted.Length || String.IsNullOrEmpty(splitted[i]))
					{
						returnValues[i] = TypeUtil.GetDefaultValue(targetTypes[i]);
					}
					else
					{
						object returnValue;
						if(!TypeUtil.TryConvertValue(splitted[i], targetTypes[i], out returnValue))
							throw ThrowUtilEx.WebBindingsCouldNotConvertValueToType(splitted[i], targetTypes[i]);
							
						returnValues[i] = returnValue;
					}
				}	
			}
			
			return returnValues;
		}

		#endregion
	}
}
