/*
 * Creates proxy instances by running a compiled initializer over one fixed argument array, passing
 * the same array on every call. Released instances are disposed if they implement IDisposable.
 */
using System;

namespace SelleZo.Sequence.Dynamic
{

	internal sealed class CompiledMethodInstanceProvider : IDynamicProxyInstanceProvider
	{
		private Func<object[], object> initializer;
		private object[] args;

		internal CompiledMethodInstanceProvider(Func<object[], object> initializer, object[] args)
		{
			this.initializer = initializer;
			this.args = args;
		}

		public object CreateInstance(DynamicProxy proxy)
		{
			return initializer(args);
		}

		public void ReleaseInstance(object instance)
		{
			var disposable = instance as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}
	}
}
