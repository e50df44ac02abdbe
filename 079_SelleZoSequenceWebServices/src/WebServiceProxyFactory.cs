/*
 * Web-service proxy factory base; only passes the reflector to DynamicProxyFactory.
 */
namespace SelleZo.Sequence.Web.Services
{
	using Dynamic;

	public abstract class WebServiceProxyFactory
		: DynamicProxyFactory
	{
		public WebServiceProxyFactory(DynamicProxyReflector reflector)
			: base(reflector)
		{
		}
	}
}
