/*
 * Describes the REST service consumer provider for the design UI: a display name, the provider
 * name it stands for, and the list editor control shown for it.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Dynamic;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	internal sealed class RestServiceMethodProxyFactoryProviderWebDesigner : MethodProxyFactoryProviderWebDesigner
	{
		/// <summary>
		/// Gets the name of the display.
		/// </summary>
		/// <value>The name of the display.</value>
		public override string DisplayName
		{
			get { return "REST Service Consumer Provider"; }
		}

		/// <summary>
		/// Gets the name of the provider.
		/// </summary>
		/// <value>The name of the provider.</value>
		public override string ProviderName
		{
			get { return "RestWcfServiceConsumerProvider"; }
		}

		/// <summary>
		/// Creates the list control.
		/// </summary>
		public override SelleZo.Sequence.Design.Web.UI.Dynamic.IDynamicProxyFactoryListEditor CreateListControl(IServiceProvider serviceProvider)
		{
			// Loads the list user control through the IControlLoaderService taken from the given
			// provider and casts it, so the loaded control must implement
			// IDynamicProxyFactoryListEditor or the cast throws.
			return (IDynamicProxyFactoryListEditor)((IControlLoaderService)serviceProvider.GetService(typeof(IControlLoaderService))).LoadControl("~/Web/UI/ServiceModel/RestConsumersList.ascx");
		}
	}
}
