/*
 * Supplies design-time replacements for six binding and handler factories and delegates every
 * other service to the wrapped runtime services. The constructor passes the given services to the
 * base and captures the design-time singletons. GetService then tests the requested type against
 * each factory interface in a fixed order and returns the first match.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    sealed class DesigntimeCommonServices : DataStreamCommonServices
    {
        private IRequestHandlerFactories<IRequestHandlerFactory> designtimeFactories;
        private IDashboardBindingFactory dashboardBindingFactory;
        private IVisualBindingFactory visualBindingFactory;
        private ITranslatorBindingFactory translatorBindingFactory;
        private IVisualFormatterBindingFactory visualFormatterBindingFactory;
        private IDashboardFilterComponentFactory dashboardFilterComponentFactory;

        public DesigntimeCommonServices(DataStreamCommonServices services)
            : base(services)
        {
            designtimeFactories = DesigntimeRequestHandlerFactories<IRequestHandlerFactory>.Instance;
            dashboardBindingFactory = DesigntimeDashboardBindingFactory.Instance;
            visualBindingFactory = DesigntimeVisualBindingFactory.Instance;
            translatorBindingFactory = DesigntimeTranslatorBindingFactory.Instance;
            visualFormatterBindingFactory = DesigntimeVisualFormatterBindingFactory.Instance;
            dashboardFilterComponentFactory = DashboardFilterComponentFactory.Instance;
        }

        public override object GetService(Type serviceType)
        {
            // IsAssignableFrom(serviceType) matches the interface itself or any type assignable to
            // it, so a request for a derived interface also receives this instance. The first
            // matching branch wins.
            if (typeof(IRequestHandlerFactories<IRequestHandlerFactory>).IsAssignableFrom(serviceType))
            {
                return designtimeFactories;
            }
            else if (typeof(IVisualBindingFactory).IsAssignableFrom(serviceType))
            {
                return visualBindingFactory;
            }
            else if (typeof(IDashboardBindingFactory).IsAssignableFrom(serviceType))
            {
                return dashboardBindingFactory;
            }
            else if (typeof(ITranslatorBindingFactory).IsAssignableFrom(serviceType))
            {
                return translatorBindingFactory;
            }
            else if (typeof(IVisualFormatterBindingFactory).IsAssignableFrom(serviceType))
            {
                return visualFormatterBindingFactory;
            }
            else if (typeof(IDashboardFilterComponentFactory).IsAssignableFrom(serviceType))
            {
                return dashboardFilterComponentFactory;
            }

            // Unmatched types fall through to the base provider, which was built from the services
            // passed to the constructor.
            return base.GetService(serviceType);
        }
    }
}
