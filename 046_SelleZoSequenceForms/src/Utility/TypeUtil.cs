using System;
using System.ComponentModel;
using System.Globalization;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// 046's own copy of the core's internal type helper (the members this assembly calls).
	/// </summary>
	internal static class TypeUtil
	{
		internal static object GetDefaultValue(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		/// <summary>
		/// Converts through the type converters (of the target, then of the value); false when
		/// neither can convert. Null converts to the target's default value.
		/// </summary>
		internal static bool TryConvertValue(object value, Type targetType, CultureInfo culture, out object result)
		{
			result = null;
			if (value == null)
			{
				result = GetDefaultValue(targetType);
				return true;
			}

			if (targetType.IsInstanceOfType(value))
			{
				result = value;
				return true;
			}

			try
			{
				Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
				TypeConverter converter = TypeDescriptor.GetConverter(type);
				if (converter.CanConvertFrom(value.GetType()))
				{
					result = converter.ConvertFrom(null, culture, value);
					return true;
				}

				TypeConverter sourceConverter = TypeDescriptor.GetConverter(value.GetType());
				if (sourceConverter.CanConvertTo(type))
				{
					result = sourceConverter.ConvertTo(null, culture, value, type);
					return true;
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is NotSupportedException || ex is ArgumentException || ex is OverflowException)
			{
			}

			result = null;
			return false;
		}
	}
}
