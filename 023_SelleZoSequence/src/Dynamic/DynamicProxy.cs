/*
 * Calls methods on a reflected type by signature. Each call looks up or builds a cached
 * DynamicMethod, creates a target instance and runs the method's inspectors before and after the
 * invoker, optionally inside an impersonation scope. The instance is then released in a finally
 * block. Behaviors reach a DynamicMethod once, when its signature is first seen, while settings,
 * credentials and the instance provider are read on every call.
 */
using System;

namespace SelleZo.Sequence.Dynamic
{
	using System.Collections.Generic;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.Utility;

	public class DynamicProxy
	{
		/// <summary>
		/// Cache of DynamicMethod objects, keyed by the exact signature string passed to Invoke.
		/// </summary>
		private IDictionary<string, DynamicMethod> methods;
		private IDynamicProxyFactory factory;
		private Type proxyType;
		private DynamicProxySettings settings;
		private CredentialType credentialType;
		private string credentialName;
		private string authenticationType;
		private List<IDynamicProxyBehavior> behaviors;
		private List<IDynamicProxyExtension> extensions;
		private IDynamicProxyInstanceProvider instanceProvider;

		public DynamicProxy(Type proxyType, IDynamicProxyFactory factory, DynamicProxySettings settings)
		{
			Guard.ArgumentNotNull("proxyType", proxyType);
			Guard.ArgumentNotNull("factory", factory);

			this.proxyType = proxyType;
			this.factory = factory;
			this.settings = settings ?? new DynamicProxySettings();

			methods = new Dictionary<string, DynamicMethod>();
		}

		public Type ProxyType
		{
			get { return proxyType; }
		}

		public DynamicProxySettings Settings
		{
			get { return settings; }
		}

		public CredentialType CredentialType
		{
			get { return credentialType; }
			set { credentialType = value; }
		}

		public string CredentialName
		{
			get { return credentialName; }
			set { credentialName = value; }
		}

		public string AuthenticationType
		{
			get { return authenticationType; }
			set { authenticationType = value; }
		}

		public ICollection<IDynamicProxyBehavior> Behaviors
		{
			get
			{
				if (behaviors == null)
					behaviors = new List<IDynamicProxyBehavior>();
				return behaviors;
			}
		}

		public ICollection<IDynamicProxyExtension> Extensions
		{
			get
			{
				if (extensions == null)
					extensions = new List<IDynamicProxyExtension>();
				return extensions;
			}
		}

		public IDynamicProxyInstanceProvider InstanceProvider
		{
			get { return instanceProvider; }
			set { instanceProvider = value; }
		}

		public IDynamicProxyFactory Factory
		{
			get { return factory; }
		}

		public virtual object Invoke(string methodSignature, object[] inputs, out object[] outputs)
		{
			return Invoke(GetMethod(methodSignature), inputs, out outputs);
		}

		protected virtual object CreateInstance()
		{
			// A set instance provider replaces default construction, which needs a public
			// parameterless constructor on the proxy type.
			if (instanceProvider != null)
				return instanceProvider.CreateInstance(this);
			else
				return Activator.CreateInstance(proxyType);
		}

		protected virtual void ReleaseInstance(object instance)
		{
			// With ShouldReleaseInstance off, instances are left alone. Otherwise the provider
			// releases them if one is set, and if not, IDisposable instances are disposed.
			if (settings.ShouldReleaseInstance)
			{
				if (instanceProvider != null)
					instanceProvider.ReleaseInstance(instance);
				else
				{
					var releaseInstance = instance as IDisposable;
					if (releaseInstance != null)
						releaseInstance.Dispose();
				}
			}
		}

		protected virtual IDisposable Impersonate(object instance)
		{
			// Application and Impersonated return the contexts from SecurityManager's RevertToSelf
			// and RevertToOriginal. Store impersonates the token of the credential named by
			// CredentialName, looked up through the factory's runtime. A Store type with no name,
			// or any other type, gets a context whose Dispose does nothing.
			switch (CredentialType)
			{
				case CredentialType.Application:
					return SecurityManager.RevertToSelf();

				case CredentialType.Impersonated:
					return SecurityManager.RevertToOriginal();

				case CredentialType.Store:
					var name = CredentialName;
					if (!string.IsNullOrEmpty(name))
						return SecurityManager.Impersonate(CredentialDefinition.GetCredential(factory.Provider.Runtime, name).ToUserToken());
					break;
			}

			return new DummySecurityContext();
		}

		private object Invoke(DynamicMethod method, object[] inputs, out object[] outputs)
		{
			if (!settings.SuppressTrace && DiagnosticUtility.Runtime.ShouldTraceInformation)
			{
				DiagnosticUtility.Runtime.TraceInformationEvent(Rs.TraceDynamicMethodInspectorInvokingMethod, method.MethodInfo.Name);
			}

			object result = null;
			// The instance is created before the try, so if creation throws there is nothing to
			// release.
			var instance = this.CreateInstance();

			try
			{
				// Inspectors may replace the inputs array through ref before the invoker sees it.
				this.OnBeforeInvoke(method, instance, ref inputs);

				if (settings.SupportsImpersonation)
				{
					IDisposable impersonate = null;

					// The empty try with the call in finally is the .NET Framework idiom that
					// keeps a thread abort from landing between obtaining the context and storing
					// it, so the using block below can dispose it.
					try { }
					finally
					{
						impersonate = Impersonate(instance);
					}

					using (impersonate)
					{
						result = method.Invoker.Invoke(instance, inputs, out outputs);
					}
				}
				else
					result = method.Invoker.Invoke(instance, inputs, out outputs);

				// Runs only after a successful invoke, and inspectors may swap the result and
				// outputs.
				this.OnAfterInvoke(method, instance, ref result, ref outputs);
			}
			finally
			{
				// Runs even when an inspector or the invoker throws.
				this.ReleaseInstance(instance);
			}

			return result;
		}

		private DynamicMethod GetMethod(string methodSignature)
		{
			DynamicMethod method;

			// On a miss, the factory's reflector resolves the signature to a MethodInfo, and every
			// behavior registered at that moment is applied once. Behaviors added later do not
			// reach methods already cached.
			if (!this.methods.TryGetValue(methodSignature, out method))
			{
				method = new DynamicMethod(this, factory.Reflector.GetMethod(proxyType, methodSignature));

				foreach (var behaviour in Behaviors)
				{
					behaviour.ApplyBehavior(method);
				}

				this.methods.Add(methodSignature, method);
			}

			return method;
		}

		private void OnBeforeInvoke(DynamicMethod method, object instance, ref object[] inputs)
		{
			foreach (var inspector in method.Inspectors)
			{
				inspector.OnBeforeInvoke(instance, ref inputs);
			}
		}

		private void OnAfterInvoke(DynamicMethod method, object instance, ref object result, ref object[] outputs)
		{
			foreach (var inspector in method.Inspectors)
			{
				inspector.OnAfterInvoke(instance, ref result, ref outputs);
			}
		}

		private class DummySecurityContext : IDisposable
		{
			public void Dispose()
			{
			}
		}
	}
}
