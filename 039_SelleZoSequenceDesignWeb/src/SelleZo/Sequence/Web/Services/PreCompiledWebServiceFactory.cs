using System;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.Services
{
	/// <summary>
	/// The factory of a web service consumer's or listener's proxies for the designer, made from the
	/// definition in hand (which may not be stored yet): the runtime's provider of that name builds
	/// it while the definition's scope is open, and keeps it for that version of the definition
	/// (its hash).
	/// </summary>
	internal static class PreCompiledWebServiceFactory
	{
		internal static IDynamicProxyFactory Compile(IServiceProvider provider, string providerName, WebServiceDefinition definition)
		{
			Guard.ArgumentNotNull("definition", definition);
			var runtime = (IDynamicProxyRuntime)provider.GetService(typeof(IDynamicProxyRuntime));
			using (new WebReferenceDefinitionScope(definition))
			{
				return runtime.GetProvider(providerName).CreateFactory(definition.Name);
			}
		}
	}
}
