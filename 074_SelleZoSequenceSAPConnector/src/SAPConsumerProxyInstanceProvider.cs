/*
 * Creates and releases ERP data contexts for SAP consumer proxies. A thread-local SAPContextScope
 * decides whether a context is reused from SAPContextManager's per-thread cache, kept open after
 * use, or disposed on release. CreateInstance builds the connection string from the factory's
 * named connection. ReleaseInstance reads the scope that is current at release time, not the one
 * that was active at creation.
 */
namespace SelleZo.Sequence.SAPConnector {
	using System;
	using System.Linq.Expressions;
	using System.Reflection;

	using ERPConnect.Linq;

	using SelleZo.Sequence.Dynamic;


	internal sealed class SAPConsumerProxyInstanceProvider : IDynamicProxyInstanceProvider {
		private Func<string, object> instanceFunc;


		/// <summary>
		/// Compiles a delegate that calls the proxy type's public constructor taking one string, so
		/// each creation avoids reflection. The proxy type therefore needs such a constructor.
		/// </summary>
		internal SAPConsumerProxyInstanceProvider(Type proxyType) {
			ConstructorInfo contructor = proxyType.GetConstructor(new Type[] { typeof(string) });
			ParameterExpression connectionString = Expression.Parameter(typeof(string), "connectionString");
			this.instanceFunc = Expression.Lambda<Func<string, object>>(Expression.Convert(Expression.New(contructor, connectionString), typeof(object)), connectionString).Compile();
		}


		public object CreateInstance(DynamicProxy proxy) {
			SAPConsumerProxyFactory factory = (SAPConsumerProxyFactory)proxy.Factory;
			SAPConnectionDefinition connection = SAPConnectionDefinition.GetConnection(factory.Provider.Runtime, factory.ConnectionName);
			SAPContextScope scope = SAPContextScope.Current;

			if (scope != null) {
				SAPContextBase context = null;

				// Reuse demands a cached context of this proxy type and throws when none exists.
				// OpenOrReuse falls back to a new one, and any other open behavior always builds a
				// new context.
				if (scope.OpenBehavior == SAPContextOpenBehavior.Reuse || scope.OpenBehavior == SAPContextOpenBehavior.OpenOrReuse) {
					context = SAPContextManager.GetContext(proxy.ProxyType);

					if (scope.OpenBehavior == SAPContextOpenBehavior.Reuse && context == null) {
						throw Utility.ThrowUtil.UnableToReuseSAPContext();
					}
				}

				if (context == null) {
					context = (SAPContextBase)this.instanceFunc(connection.ToERPContextConntectionString());
				}

				// KeepOpen registers the context and replaces any cached one of the same type, so
				// later work on this thread can reuse it.
				if (scope.CloseBehavior == SAPContextCloseBehavior.KeepOpen) {
					SAPContextManager.RegisterContext(context);
				}

				return context;
			}

			return this.instanceFunc(connection.ToERPContextConntectionString());
		}


		public void ReleaseInstance(object instance) {
			SAPContextScope scope = SAPContextScope.Current;

			// The instance is disposed only when there is no scope or the scope says Close. A
			// Close scope first removes it from the cache so a later Reuse cannot return a
			// disposed context. Under other close behaviors it stays open.
			if (scope == null || scope.CloseBehavior == SAPContextCloseBehavior.Close) {
				if (scope != null) {
					SAPContextManager.UnregisterContext((SAPContextBase)instance);
				}

				((IDisposable)instance).Dispose();
			}
		}
	}
}
