using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Makes the proxies of the proxy types its reflector knows; a provider creates one factory per
	/// factory hash and hands it out until the provider is disposed.
	/// </summary>
	public abstract class DynamicProxyFactory : IDynamicProxyFactory
	{
		private readonly DynamicProxyReflector reflector;
		private IDynamicProxyFactoryProvider provider;
		private bool disposed;

		protected DynamicProxyFactory(DynamicProxyReflector reflector)
		{
			Guard.ArgumentNotNull("reflector", reflector);
			this.reflector = reflector;
		}

		/// <summary>
		/// The reflector is made by <see cref="CreateReflector"/> from the type resolver.
		/// </summary>
		protected DynamicProxyFactory(DynamicProxyTypeResolver typeResolver)
		{
			Guard.ArgumentNotNull("typeResolver", typeResolver);
			this.reflector = CreateReflector(typeResolver);
		}

		public IDynamicProxyReflector Reflector
		{
			get { return reflector; }
		}

		public IDynamicProxyFactoryProvider Provider
		{
			get { return provider; }
		}

		internal void SetProvider(IDynamicProxyFactoryProvider provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// A proxy of the named proxy type; a name that is no proxy type of the factory throws.
		/// </summary>
		public DynamicProxy CreateProxy(string typeName)
		{
			Guard.ArgumentNotNullOrEmpty("typeName", typeName);

			Type proxyType = reflector.GetProxyType(typeName);
			if (proxyType == null)
				throw ThrowUtil.DynamicProxyTypeDoesNotExist(typeName);

			return CreateProxy(proxyType);
		}

		protected abstract DynamicProxy CreateProxy(Type proxyType);

		protected virtual DynamicProxyReflector CreateReflector(DynamicProxyTypeResolver typeResolver)
		{
			throw ThrowUtil.DynamicProxyFactoryReflectorRequired(GetType());
		}

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
