/*
 * Treats a type as a proxy type exactly when WsTypeUtil.IsWebService accepts it; everything else
 * comes from the base reflector.
 */
namespace SelleZo.Sequence.Web.Services
{
	using SelleZo.Sequence.Web.Services.Utility;
	using System;

	public sealed class WebServiceListenerProxyReflector
		: WebServiceProxyReflector
	{
		public WebServiceListenerProxyReflector(Dynamic.IDynamicProxyTypeResolver typeResolver)
			: base(typeResolver)
		{
		}

		protected override Boolean IsProxyType(Type type)
		{
			return WsTypeUtil.IsWebService(type);
		}
	}
}
