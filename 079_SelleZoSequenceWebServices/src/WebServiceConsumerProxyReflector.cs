/*
 * Reflector that treats a type as a consumer proxy exactly when WsTypeUtil.IsWebClient accepts it.
 * Everything else is left to WebServiceProxyReflector, whose constructor receives the type
 * resolver.
 */
using System;
using System.Web.Services;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
	public sealed class WebServiceConsumerProxyReflector : WebServiceProxyReflector
	{
		#region Constructors
		 
		public WebServiceConsumerProxyReflector(IDynamicProxyTypeResolver typeResolver)
			: base(typeResolver)
		{
		}
		
		#endregion // Constructors
		
		#region WebServiceProxyReflector Members
		
		protected override bool IsProxyType(Type type)
		{
			return WsTypeUtil.IsWebClient(type);
		}

		#endregion // WebServiceProxyReflector Members
	}
}
