/*
 * Serves as the invoker that DynamicMethod picks by default for a method marked async and not
 * one-way. It reports itself as async, and each of its invoke entry points throws the exception
 * built by ThrowUtil.NotSupportedException.
 */
using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	internal sealed class AsyncDynamicMethodInvoker : IDynamicMethodInvoker
	{
		internal AsyncDynamicMethodInvoker(DynamicMethod method)
		{
			
		}

		public bool IsAsync
		{
			get { return true; }
		}

		public object Invoke(object instance, object[] inputs, out object[] outputs)
		{
			throw ThrowUtil.NotSupportedException();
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
