/*
 * Gives a dynamic method a data-contract formatter when its proxy's settings both support and
 * enable formatting, and one formatter object serves as both request and response formatter.
 */
using System.Reflection;

namespace SelleZo.Sequence.Dynamic
{

	public sealed class DataContractDynamicMethodFormatBehavior : IDynamicProxyBehavior
	{
		public DataContractDynamicMethodFormatBehavior()
		{ }

		public void ApplyBehavior(DynamicMethod method)
		{
			// Settings are read when the behavior is applied, which DynamicProxy does once per
			// method on its first lookup.
			var settings = method.Proxy.Settings;

			if (settings.SupportsFormatting && settings.FormattingEnabled)
			{
				var formatter = new DataContractDynamicMethodFormatter(method.MethodInfo, method.Proxy.ProxyType, method.Parameters.InParametersCount, method.Parameters.OutParametersCount);

				method.RequestFormatter = formatter;
				method.ResponseFormatter = formatter;
			}
		}
	}
}
