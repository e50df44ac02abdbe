using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// A method call of a dynamic proxy type as a workflow defines it: which provider, factory,
	/// type and method, which way data flows, and the bindings (XML) that fill the proxy, the
	/// parameters and headers from expressions.
	/// </summary>
	[Serializable]
	public class MethodDefinition : WorkflowElement
	{
		[NonSerialized]
		private Hashtable compiledMethodState;

		public string ProviderName { get { return Get<string>("ProviderName"); } set { Set("ProviderName", value); } }

		public string FactoryName { get { return Get<string>("FactoryName"); } set { Set("FactoryName", value); } }

		public string TypeName { get { return Get<string>("TypeName"); } set { Set("TypeName", value); } }

		public string Signature { get { return Get<string>("Signature"); } set { Set("Signature", value); } }

		/// <summary>
		/// The XML of the bindings (see <see cref="Binding.ToXml"/>).
		/// </summary>
		public string Bindings { get { return Get<string>("Bindings"); } set { Set("Bindings", value); } }

		public ParameterDirection ParameterDirection { get { return Get("ParameterDirection", ParameterDirection.InOut); } set { Set("ParameterDirection", value); } }

		public bool IsOneWay { get { return Get<bool>("IsOneWay"); } set { Set("IsOneWay", value); } }

		public string CredentialName { get { return Get<string>("CredentialName"); } set { Set("CredentialName", value); } }

		public CredentialType CredentialType { get { return Get<CredentialType>("CredentialType"); } set { Set("CredentialType", value); } }

		public string AuthenticationType { get { return Get<string>("AuthenticationType"); } set { Set("AuthenticationType", value); } }

		/// <summary>
		/// Per-definition cache for compiled helpers, keyed by the helper type; not persisted.
		/// </summary>
		internal IDictionary CompiledMethodState => compiledMethodState ?? (compiledMethodState = Hashtable.Synchronized(new Hashtable()));

		/// <summary>
		/// The factory of the definition's provider, from the dynamic proxy runtime of the context.
		/// </summary>
		public IDynamicProxyFactory Factory => Context.Provider.GetService<IDynamicProxyRuntime>().CreateFactory(ProviderName, FactoryName);

		/// <summary>
		/// A proxy of the definition's type that binds each call of the method as defined.
		/// </summary>
		public DynamicProxy CreateProxy(params object[] proxyArguments)
		{
			DynamicProxy proxy = Factory.CreateProxy(TypeName);
			proxy.Behaviors.Add(new MethodDefinitionBindingBehavior(this, proxyArguments));
			return proxy;
		}

		/// <summary>
		/// A proxy of the method as a listener's call reached it: the object the call arrived at (the
		/// service object of a listener) and the call's inputs stand in for the bindings' instance and
		/// inputs, and the target is not called again (<see cref="ListenerDynamicProxyBindingBehavior"/>);
		/// the bindings' output gives the answer.
		/// </summary>
		public DynamicMethodProxy CreateProxy(object instance, object[] inputs, params object[] proxyArguments)
		{
			DynamicProxy proxy = CreateProxy(proxyArguments);
			proxy.Behaviors.Add(new ListenerDynamicProxyBindingBehavior(instance, inputs));
			return new DynamicMethodProxy(this, proxy, inputs);
		}

		/// <summary>
		/// Calls the method once; the inputs come from the bindings.
		/// </summary>
		public MethodInstance CreateInstance(MethodInvocationOptions invocationOptions)
		{
			DynamicProxy proxy = CreateProxy(invocationOptions == null ? new object[0] : invocationOptions.ProxyArguments);
			// The options' formatting switch (on unless turned off) lets the proxy's formatters log
			// the request and response XML that the activity stores.
			proxy.Settings.FormattingEnabled = invocationOptions == null || invocationOptions.FormattingEnabled;
			MethodInfo method = Factory.Reflector.GetMethod(proxy.ProxyType, Signature);
			var inputs = new object[method.GetParameters().Count(p => !p.IsOut)];
			return new DynamicMethodProxy(this, proxy, inputs).Invoke(invocationOptions);
		}

		/// <summary>
		/// A logged call rebuilt from its request and response XML, without calling anything: the
		/// proxy's formatters read the inputs, the return value and the outputs back.
		/// </summary>
		public MethodInstance CreateInstance(string requestXml, string responseXml, object[] proxyArguments)
		{
			DynamicProxy proxy = Factory.CreateProxy(TypeName);
			proxy.Settings.FormattingEnabled = true;
			var method = new DynamicMethod(proxy, Factory.Reflector.GetMethod(proxy.ProxyType, Signature));
			foreach (var behavior in proxy.Behaviors)
				behavior.ApplyBehavior(method);

			var instance = new MethodInstance(method.MethodInfo);
			instance.RequestXml = requestXml;
			instance.ResponseXml = responseXml;

			if (method.RequestFormatter != null && !string.IsNullOrEmpty(requestXml))
			{
				using (var reader = XmlReader.Create(new StringReader(requestXml)))
				{
					object[] inputs;
					method.RequestFormatter.Deserialize(reader, null, out inputs);
					instance.InArray = inputs;
				}
			}

			if (method.ResponseFormatter != null && !string.IsNullOrEmpty(responseXml))
			{
				using (var reader = XmlReader.Create(new StringReader(responseXml)))
				{
					object[] outputs;
					instance.ReturnValue = method.ResponseFormatter.Deserialize(reader, null, out outputs);
					instance.OutArray = outputs;
				}
			}

			return instance;
		}

		internal CompiledMethod GetCompiledMethod(object[] arguments)
		{
			return GetCompiledMethod(Factory.CreateProxy(TypeName), ExpressionParseContext.Create(arguments ?? new object[0]));
		}

		/// <summary>
		/// Compiles the bindings of the method on the proxy's type against the parse context.
		/// </summary>
		internal CompiledMethod GetCompiledMethod(DynamicProxy proxy, ExpressionParseContext context)
		{
			var typeBinding = (TypeTypeBinding)Binding.CreateType(proxy.ProxyType, proxy.Factory.Reflector);
			MethodBinding methodBinding = typeBinding.GetMethod(proxy.Factory.Reflector.GetMethod(proxy.ProxyType, Signature), ParameterDirection);
			if (!string.IsNullOrEmpty(Bindings))
				typeBinding.LoadXml(Bindings);
			return CompiledMethod.Compile(this, proxy, new BindingContext(context, methodBinding));
		}
	}
}
