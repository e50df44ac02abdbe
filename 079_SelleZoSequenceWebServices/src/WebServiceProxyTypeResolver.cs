namespace SelleZo.Sequence.Web.Services
{
	using System;
	using System.Reflection;
	using Dynamic;

	/// <summary>
	/// Resolves the public types of a generated web service proxy assembly.
	/// </summary>
	internal sealed class WebServiceProxyTypeResolver
		: DynamicProxyTypeResolver
	{
		internal WebServiceProxyTypeResolver(Assembly[] assemblies)
			: base(assemblies)
		{
		}
	}
}
