using System.Collections.Generic;
using System.Reflection;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Carries out a proxy call of the method on the instance.
	/// </summary>
	public interface IDynamicProxyInvocationHandler
	{
		/// <summary>
		/// Values the caller hands to the handler for the next call (e.g. the listener activity header).
		/// </summary>
		IDictionary<string, object> Properties { get; }

		object Invoke(MethodInfo method, object instance, object[] input, out object[] output);
	}
}
