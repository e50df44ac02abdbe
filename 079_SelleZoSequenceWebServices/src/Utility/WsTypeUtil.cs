using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace SelleZo.Sequence.Web.Services.Utility
{
	/// <summary>
	/// What the generated proxy types are: client proxies derive from the framework's web client
	/// protocol, listener stubs from <see cref="WebService"/>.
	/// </summary>
	internal static class WsTypeUtil
	{
		internal static bool IsWebClient(Type type)
		{
			return typeof(HttpWebClientProtocol).IsAssignableFrom(type) && !type.IsAbstract;
		}

		internal static bool IsWebService(Type type)
		{
			return typeof(WebService).IsAssignableFrom(type) && !type.IsAbstract;
		}
	}
}
