using System;
using System.ServiceModel.Web;
using SelleZo.Sequence.Flowtime.Services.Activators;
using SelleZo.Sequence.Flowtime.Services.Configuration;
using SelleZo.Sequence.HotOperations.Services.Utility;

namespace SelleZo.Sequence.HotOperations.Services.Activators
{
    /// <summary>
    /// Base for the hot operations host factories: the service type comes from the hot operations
    /// configuration, and the host's instances are made by the hot operations behavior.
    /// </summary>
    public abstract class HotOperationsServiceActivator : FlowtimeServiceActivator
    {
        protected override void OnHostOpening(object sender, EventArgs e)
        {
            var serviceHost = sender as WebServiceHost;

            if (serviceHost != null)
            {
                serviceHost.Description.Behaviors.Add(new HotOperationsServiceBehavior(ServiceName));
            }
        }

        protected override ServiceConfigurationSection GetServiceConfiguration(string name)
        {
            return ConfigUtil.GetSection(name);
        }
    }
}
