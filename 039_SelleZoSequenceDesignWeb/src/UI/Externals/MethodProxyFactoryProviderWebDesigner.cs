/*
 * Registers a proxy factory provider with the designer under a fixed display name and provider
 * name. Its list editor is built by loading a user control.
 */
using System;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Dynamic.Configuration;
using SelleZo.Sequence.Design.Web.UI.Dynamic;

namespace SelleZo.Sequence.Design.Web.UI.Externals
{
    sealed class MethodProxyFactoryProviderWebDesigner : IMethodProxyFactoryProviderWebDesigner
    {
        public MethodProxyFactoryProviderWebDesigner() { }

        #region IMethodProxyFactoryProviderWebDesigner Members

        public string DisplayName { get { return "External Service Consumer Provider"; } }

        public string ProviderName { get { return "ExternalServiceConsumerProvider"; } }

        public IDynamicProxyFactoryListEditor CreateListControl(IServiceProvider serviceProvider)
        {
            // A missing IControlLoaderService leads to NullReferenceException, and a control that
            // does not implement IDynamicProxyFactoryListEditor leads to InvalidCastException.
            return (IDynamicProxyFactoryListEditor)((IControlLoaderService)serviceProvider.GetService(typeof(IControlLoaderService))).LoadControl("~/Web/UI/Externals/ExternalAssembliesList.ascx");
        }

        #endregion
    }
}
