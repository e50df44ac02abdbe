/*
 * An invoker that does nothing: Invoke and EndInvoke return null with an empty outputs array, and
 * BeginInvoke returns null, so EndInvoke ignores the result it is given. Its IsAsync flag is
 * whatever the constructor received.
 */
using System;

namespace SelleZo.Sequence.Dynamic
{
	internal sealed class DynamicMethodEmptyInvoker : IDynamicMethodInvoker
	{
		private bool isAsync;

		internal DynamicMethodEmptyInvoker(bool isAsync)
		{
			this.isAsync = isAsync;
		}

		public bool IsAsync
		{
			get { return isAsync; }
		}

		public object Invoke(object instance, object[] inputs, out object[] outputs)
		{
			outputs = new object[0];
			return null;
		}

		public IAsyncResult BeginInvoke(object instance, object[] inputs, AsyncCallback callback, object state)
		{
			return null;
		}

		public object EndInvoke(object instance, out object[] outputs, IAsyncResult result)
		{
			outputs = new object[0];
			return null;
		}
	}
}
