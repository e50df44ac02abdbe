/*
 * Classifies the types and methods of a generated assembly for the dynamic proxy system. Proxy
 * types are ERPDataContext subclasses, and proxy methods carry SAPOperationAttribute. GetFunctions
 * narrows the methods returned by the base reflector to those marked as functions.
 */
namespace SelleZo.Sequence.SAPConnector {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	using ERPConnect.Linq;

	using SelleZo.Sequence.Dynamic;


	internal sealed class SAPConsumerProxyReflector : DynamicProxyReflector {
		private SAPConsumerProxyFactory factory;


		public SAPConsumerProxyReflector(SAPConsumerProxyFactory factory, IDynamicProxyTypeResolver typeResolver)
			: base(typeResolver) {
			this.factory = factory;
		}


		internal IEnumerable<MethodInfo> GetFunctions(string typeName) {
			return GetMethods(typeName).Where(mi => IsFunction(mi));
		}


		internal IEnumerable<MethodInfo> GetFunctions(Type type) {
			return GetMethods(type).Where(mi => IsFunction(mi));
		}


		protected override bool IsProxyType(Type type) {
			return typeof(ERPDataContext).IsAssignableFrom(type);
		}


		protected override bool IsProxyMethod(MethodInfo method) {
			return Attribute.IsDefined(method, typeof(SAPOperationAttribute));
		}


		private bool IsFunction(MethodInfo method) {
			SAPOperationAttribute attribute = Attribute.GetCustomAttribute(method, typeof(SAPOperationAttribute)) as SAPOperationAttribute;

			// The string comparison is ordinal and case-sensitive, so only an OperationType of
			// exactly "Function" counts. Methods without the attribute are excluded.
			return attribute != null && attribute.OperationType == "Function";
		}
	}
}
