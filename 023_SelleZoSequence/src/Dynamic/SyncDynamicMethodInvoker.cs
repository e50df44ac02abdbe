using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Calls the method on the instance and waits for it. The inputs hold the in (and ref) values in
	/// parameter order; the outputs give back the out (and ref) values in parameter order.
	/// </summary>
	internal sealed class SyncDynamicMethodInvoker : IDynamicMethodInvoker
	{
		private DynamicMethod method;

		internal SyncDynamicMethodInvoker(DynamicMethod method)
		{
			this.method = method;
		}

		public bool IsAsync
		{
			get { return false; }
		}

		public object Invoke(object instance, object[] inputs, out object[] outputs)
		{
			ParameterInfo[] parameters = method.MethodInfo.GetParameters();
			object[] arguments = new object[parameters.Length];
			int input = 0;

			for (int i = 0; i < parameters.Length; i++)
			{
				if (TypeUtil.IsInParameter(parameters[i]) && inputs != null && input < inputs.Length)
					arguments[i] = inputs[input++];
			}

			object result = null;
			try
			{
				result = method.MethodInfo.Invoke(instance, arguments);
			}
			catch (TargetInvocationException exception) when (exception.InnerException != null)
			{
				// The method's own exception is the one callers log and handle.
				ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
			}

			outputs = method.Parameters.ToOutArray(arguments);
			return result;
		}

		public IAsyncResult BeginInvoke(object instance, object[] inputs, AsyncCallback callback, object state)
		{
			throw ThrowUtil.NotSupportedException();
		}

		public object EndInvoke(object instance, out object[] outputs, IAsyncResult result)
		{
			throw ThrowUtil.NotSupportedException();
		}
	}
}
