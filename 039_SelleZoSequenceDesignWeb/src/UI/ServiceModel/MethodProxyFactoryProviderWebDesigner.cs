using System;
using SelleZo.Sequence.Design.Web.UI.Dynamic;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// The designer of the WCF service consumer provider: its name and the list of its consumers
	/// (WcfConsumersList.ascx). The REST consumer provider's designer derives from it.
	/// </summary>
	internal class MethodProxyFactoryProviderWebDesigner : IMethodProxyFactoryProviderWebDesigner
	{
		public virtual string DisplayName
		{
			get { return "WCF Service Consumer Provider"; }
		}

		public virtual string ProviderName
		{
			get { return "WcfServiceConsumerProvider"; }
		}

		public virtual IDynamicProxyFactoryListEditor CreateListControl(IServiceProvider serviceProvider)
		{
			return (IDynamicProxyFactoryListEditor)((IControlLoaderService)serviceProvider.GetService(typeof(IControlLoaderService))).LoadControl("~/Web/UI/ServiceModel/WcfConsumersList.ascx");
		}
	}
}
