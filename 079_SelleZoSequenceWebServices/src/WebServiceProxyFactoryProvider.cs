/*
 * Uses the WebServiceDefinition found for a factory name as the factory state, keys factories by
 * the definition's HashString, and resolves proxy types with a WebServiceProxyTypeResolver over
 * the given assemblies.
 */
namespace SelleZo.Sequence.Web.Services
{
	using SelleZo.Sequence.Web.Services.Utility;
	using System;
	using System.Reflection;
	using Dynamic;

	public abstract class WebServiceProxyFactoryProvider
		: DynamicProxyFactoryProvider
	{
		protected WebServiceProxyFactoryProvider()
		{
		} 

		protected override Object GetFactoryState(String factoryName)
		{
			WebServiceDefinition definition = GetWebServiceDefinition(factoryName);
			if (definition == null)
			{
				// An unknown name throws instead of yielding null state.
				throw WsThrowUtil.WebServiceDoesNotExist(Name, factoryName);
			}
			return definition;
		}

		protected override String GetFactoryHash(String factoryName, Object state)
		{
			WebServiceDefinition definition = (WebServiceDefinition)state;
			return definition.HashString;
		}

		protected virtual DynamicProxyTypeResolver CreateTypeResolver(Assembly[] assemblies, Object state)
		{
			return new WebServiceProxyTypeResolver(assemblies);
		}

		protected virtual WebServiceDefinition GetWebServiceDefinition(String factoryName)
		{
			// Only the definition in the current scope counts, and only when its name equals
			// factoryName exactly; otherwise null, which overrides may replace with a lookup.
			WebServiceDefinition webServiceDefinition = WebReferenceDefinitionScope.Current as WebServiceDefinition;
			if (webServiceDefinition != null && webServiceDefinition.Name == factoryName)
			{
				return webServiceDefinition;
			}
			return null;
		}
	}
}
