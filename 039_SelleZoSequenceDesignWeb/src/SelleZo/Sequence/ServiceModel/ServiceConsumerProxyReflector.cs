using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Xml.Linq;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// Reflects a compiled WCF client: its proxy types are the ClientBase classes, and each one's
	/// endpoints are those of the consumer's client configuration for its contract.
	/// </summary>
	public sealed class ServiceConsumerProxyReflector : DynamicProxyReflector
	{
		private readonly string configurationXml;

		public ServiceConsumerProxyReflector(IDynamicProxyTypeResolver typeResolver, string configurationXml)
			: base(typeResolver)
		{
			this.configurationXml = configurationXml;
		}

		protected override bool IsProxyType(Type type)
		{
			return GetClientBaseType(type) != null;
		}

		/// <summary>
		/// The service's operations: the methods the generated client declares, not the client
		/// base's own (Open, Close, Abort).
		/// </summary>
		protected override bool IsProxyMethod(MethodInfo method)
		{
			return GetClientBaseType(method.DeclaringType) != null;
		}

		/// <summary>
		/// The contract interface of a proxy type (the T of its ClientBase&lt;T&gt;); null for an
		/// unknown service.
		/// </summary>
		public Type GetContractType(string serviceName)
		{
			Type proxyType = GetProxyType(serviceName);
			if (proxyType == null)
				return null;
			return GetClientBaseType(proxyType).GetGenericArguments()[0];
		}

		/// <summary>
		/// The names of the configured client endpoints whose contract is the service's contract.
		/// </summary>
		public IEnumerable<string> GetEndPoints(string serviceName)
		{
			Type contract = GetContractType(serviceName);
			if (contract == null || string.IsNullOrEmpty(configurationXml))
				return Enumerable.Empty<string>();
			XElement root = XElement.Parse(configurationXml);
			return root.DescendantsAndSelf("client").Elements("endpoint")
				.Where(e => IsContract((string)e.Attribute("contract"), contract))
				.Select(e => (string)e.Attribute("name") ?? string.Empty)
				.ToList();
		}

		private static bool IsContract(string name, Type contract)
		{
			return name == contract.FullName || name == contract.Name;
		}

		private static Type GetClientBaseType(Type type)
		{
			for (Type current = type.BaseType; current != null; current = current.BaseType)
			{
				if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(ClientBase<>))
					return current;
			}
			return null;
		}
	}
}
