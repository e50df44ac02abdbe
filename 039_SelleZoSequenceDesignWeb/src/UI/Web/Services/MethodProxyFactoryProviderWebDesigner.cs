/*
 * Describes the web service consumer provider to the designer with fixed display and provider
 * names. Its list editor is loaded as a user control through the IControlLoaderService found in
 * the supplied service provider.
 */
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using System;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
	internal sealed class MethodProxyFactoryProviderWebDesigner : IMethodProxyFactoryProviderWebDesigner
	{
		public string DisplayName
		{
			get { return "Web Service Consumer Provider"; }
		}

		public string ProviderName
		{
			get { return "WebServiceConsumerProvider"; }
		}

		public IDynamicProxyFactoryListEditor CreateListControl(IServiceProvider serviceProvider)
		{
			return (IDynamicProxyFactoryListEditor)((IControlLoaderService)serviceProvider.GetService(typeof(IControlLoaderService)))
				.LoadControl("~/Web/UI/Web/Services/WsConsumersList.ascx");
		}
	}
}
