/*
 * Holds the default SSRS and SharePoint connection definitions, read from a service provider when
 * the object is constructed; either may be null, which the publish pages' validators check.
 */
using System;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Analytics.Design.Publishing {
    /// <summary>
    /// Contains connection parameters for working with dashboards.
    /// </summary>
    internal class DashboardPublishContext {

        public DashboardPublishContext(IServiceProvider serviceProvider) {
            SsrsConnection = SsrsConnectionDefinition.GetDefaultConnection(serviceProvider);
            SharepointConnection = SharepointConnectionDefinition.GetDefaultConnection(serviceProvider);
        }

        public SsrsConnectionDefinition SsrsConnection { get; private set; }
        public SharepointConnectionDefinition SharepointConnection { get; private set; }
    }
}
