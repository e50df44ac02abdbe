/*
 * Converts between `TimeSpan` values and whole-millisecond strings in invariant culture, for
 * configuration attributes.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Configuration
{
	sealed class TimeSpanMillisecondsConverter : ConfigurationConverterBase
	{
		public override object ConvertTo(
			ITypeDescriptorContext ctx,
			CultureInfo ci,
			object value,
			System.Type type)
		{
			Guard.ArgumentIsOfType("value", typeof(TimeSpan), value, true);

			
			// The cast drops the fractional part: 1500.7 ms becomes `"1500"`.
			long milliseconds = (long)((TimeSpan)value).TotalMilliseconds;
			return milliseconds.ToString(CultureInfo.InvariantCulture);
		}

		public override object ConvertFrom(
			ITypeDescriptorContext ctx,
			CultureInfo ci,
			object data)
		{
			long milliseconds = 0;

			try
			{
				// Any text that is not an invariant-culture integer, including null, is reported
				// through the ThrowUtil exception instead of the parse error.
				milliseconds = long.Parse((string)data, CultureInfo.InvariantCulture);
			}
			catch
			{
				// we can't rely on the data being well formed, user input could be anything... 
				throw ThrowUtil.ArgumentIsNotTimeSpanInMilliseconds();
			}

			return TimeSpan.FromMilliseconds(milliseconds);
		}
	}
}
