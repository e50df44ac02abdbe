using System.Reflection;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Carries out a proxy call of the method on the instance.
	/// </summary>
	public interface IDynamicProxyInvocationHandler
	{
		object Invoke(MethodInfo method, object instance, object[] input, out object[] output);
	}
}
