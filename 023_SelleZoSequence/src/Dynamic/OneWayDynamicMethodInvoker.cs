using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Calls a one-way method: the call is made, but it gives back no result and no outputs.
	/// </summary>
	internal sealed class OneWayDynamicMethodInvoker : IDynamicMethodInvoker
	{
		private SyncDynamicMethodInvoker invoker;

		internal OneWayDynamicMethodInvoker(DynamicMethod method)
		{
			this.invoker = new SyncDynamicMethodInvoker(method);
		}

		public bool IsAsync
		{
			get { return false; }
		}

		public object Invoke(object instance, object[] inputs, out object[] outputs)
		{
			invoker.Invoke(instance, inputs, out outputs);
			outputs = new object[0];
			return null;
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
