/*
 * Design-time description of the in-process service consumer provider. It supplies the provider's
 * display and internal names and, when asked for a list control, loads the InProcessConsumersList
 * user control through the IControlLoaderService obtained from the given service provider,
 * returning it as the factory list editor.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers
{
    internal sealed class InProcessMethodProxyFactoryProviderWebDesigner : MethodProxyFactoryProviderWebDesigner
    {
        public override string DisplayName
        {
            get
            {
                return "In-Process Service Consumer Provider";
            }
        }

        public override string ProviderName
        {
            get
            {
                return "InProcessServiceConsumerProvider";
            }
        }

        public override IDynamicProxyFactoryListEditor CreateListControl(IServiceProvider serviceProvider)
        {
            return (IDynamicProxyFactoryListEditor)((IControlLoaderService)serviceProvider.GetService(typeof(IControlLoaderService))).LoadControl("~/Web/UI/InProcessServiceConsumers/InProcessConsumersList.ascx");
        }
    }
}
