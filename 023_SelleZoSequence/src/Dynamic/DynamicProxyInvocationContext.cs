/*
 * Carries a proxy and a lazily created property bag through an invocation. HasProperties lets
 * callers check for properties without allocating the dictionary, and CreateHandler returns the
 * inner handler unchanged unless a subclass wraps it.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Dynamic
{

	public class DynamicProxyInvocationContext
	{

		private readonly DynamicProxy proxy;
		private IDictionary<string, object> properties;

		public DynamicProxyInvocationContext(DynamicProxy proxy)
		{
			this.proxy = proxy;
		}

		public DynamicProxy Proxy
		{
			get { return this.proxy; }
		}

		public IDictionary<string, object> Properties
		{
			get
			{
				if (properties == null)
					properties = new Dictionary<string, object>();

				return properties;
			}
		}

		internal bool HasProperties
		{
			get { return properties != null; }
		}

		public virtual IDynamicProxyInvocationHandler CreateHandler(IDynamicProxyInvocationHandler innerHandler)
		{
			return innerHandler;
		}
	}
}
