/*
 * TypeConverter for converter-valued properties that accepts strings and passes values through
 * unchanged.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.Globalization;

namespace SelleZo.Sequence.Web.UI
{
	internal sealed class ValueConverterTypeConverter : TypeConverter
	{

        #region Public Instance Methods

        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(String) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// The string comes back as is; no type lookup happens here.
			if (value is String)
				return (string)value;

			return base.ConvertFrom(context, culture, value);
		}

		public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(object) || base.CanConvertFrom(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Returns the value unchanged, whatever destination type was asked for.
			return value;
		}

		#endregion
	}
}
