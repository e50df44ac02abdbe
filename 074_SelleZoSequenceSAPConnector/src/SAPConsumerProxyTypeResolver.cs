/*
 * Resolves types from a given assembly and treats a type as public when it is either a public
 * top-level type or a public nested type.
 */
namespace SelleZo.Sequence.SAPConnector {
	using System;
	using System.Reflection;

	using SelleZo.Sequence.Dynamic;


	internal sealed class SAPConsumerProxyTypeResolver : DynamicProxyTypeResolver {
		public SAPConsumerProxyTypeResolver(Assembly assembly)
			: base(assembly) {
		}


		protected override bool IsPublicType(Type type) {
			return type.IsPublic || type.IsNestedPublic;
		}
	}
}
