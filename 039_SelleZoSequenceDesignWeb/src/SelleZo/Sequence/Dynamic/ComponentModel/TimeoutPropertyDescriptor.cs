/*
 * Shows a timeout stored in milliseconds as whole seconds: a stored 30000 reads as 30, and
 * entering 30 stores "30000".
 */
using SelleZo.Sequence.Services.Proxies;
using System;
using System.Globalization;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	public class TimeoutPropertyDescriptor : MethodBindingEditorBindingPropertyDescriptor
	{
		public TimeoutPropertyDescriptor(MemberBinding binding, System.Attribute[] attributes) : base(binding, attributes)
		{

		}

		public override object GetValue(object component)
		{
			var value = base.GetValue(component);
			// Integer division drops the remainder, so 1500 reads as 1; a missing value reads as
			// 0.
			if (value != null)
				return (((int)value) / 1000);
			return 0;
		}

		public override void SetValue(object component, object value)
		{
			if (value != null)
			{
				if (value is string)
					value = (((int)Converter.ConvertTo(value, typeof(int))) * 1000).ToString(CultureInfo.InvariantCulture);
				if (value is int)
					value = ((int)value * 1000).ToString(CultureInfo.InvariantCulture);
			}
			base.SetValue(component, value);
		}
	}
}
