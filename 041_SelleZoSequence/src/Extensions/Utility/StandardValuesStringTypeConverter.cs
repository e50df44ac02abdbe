using System.Collections;
using System.ComponentModel;

namespace SelleZo.Sequence.Extensions.Utility
{
	/// <summary>
	/// String converter that offers a fixed list of values in the designer while still accepting
	/// any other string.
	/// </summary>
	internal class StandardValuesStringTypeConverter : StringConverter
	{
		private readonly string[] values;

		protected StandardValuesStringTypeConverter(string[] values)
		{
			this.values = values;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return false;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection((ICollection)this.values);
		}
	}
}
