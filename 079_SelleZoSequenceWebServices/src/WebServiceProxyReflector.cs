namespace SelleZo.Sequence.Web.Services
{
	using System;
	using System.Reflection;
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using Dynamic;

	/// <summary>
	/// Common base of the web service reflectors: the proxy methods of a generated type are its web
	/// methods, those the importer marks as SOAP or HTTP operations (or, on a service stub, as
	/// <see cref="WebMethodAttribute"/>); the asynchronous helpers beside them are left out.
	/// </summary>
	public abstract class WebServiceProxyReflector
		: DynamicProxyReflector
	{
		protected WebServiceProxyReflector(IDynamicProxyTypeResolver typeResolver)
			: base(typeResolver)
		{
		}

		protected override bool IsProxyMethod(MethodInfo method)
		{
			return !method.IsStatic
				&& (method.IsDefined(typeof(SoapDocumentMethodAttribute), true)
					|| method.IsDefined(typeof(SoapRpcMethodAttribute), true)
					|| method.IsDefined(typeof(HttpMethodAttribute), true)
					|| method.IsDefined(typeof(WebMethodAttribute), true));
		}
	}
}
