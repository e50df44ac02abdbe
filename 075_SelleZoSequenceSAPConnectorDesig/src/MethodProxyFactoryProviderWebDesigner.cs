/*
 * Registers a provider with the designer under a fixed display name and provider name, and builds
 * its list editor by asking the supplied service provider for the control loader and loading a
 * user control from a fixed virtual path.
 */
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    using System;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI.Dynamic;

    public class MethodProxyFactoryProviderWebDesigner : IMethodProxyFactoryProviderWebDesigner
    {
        public string DisplayName
        {
            get { return "SAP Consumer Provider"; }
        }

        public string ProviderName
        {
            get { return "SAPConsumerFactoryProvider"; }
        }

        public IDynamicProxyFactoryListEditor CreateListControl(IServiceProvider serviceProvider)
        {
            // The service provider must supply an IControlLoaderService, and the loaded control
            // must implement the list editor interface, otherwise the cast throws
            // InvalidCastException.
            IControlLoaderService loader = (IControlLoaderService)serviceProvider.GetService(typeof(IControlLoaderService));
            return (IDynamicProxyFactoryListEditor)loader.LoadControl("~/Web/UI/SAP/SAPConsumersList.ascx");
        }
    }
}
