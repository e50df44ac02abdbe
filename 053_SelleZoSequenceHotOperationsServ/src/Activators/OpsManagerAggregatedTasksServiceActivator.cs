/*
 * Builds the host for the ops-manager aggregated tasks service: the base activator creates it,
 * then this override sets the hot-operation authorization manager and one role policy tied to
 * IOpsManagerAggregatedTasksService.
 */
using SelleZo.Sequence.HotOperations.Services.Configuration;
using System.Collections.Generic;
using System.IdentityModel.Policy;
using System.ServiceModel;

namespace SelleZo.Sequence.HotOperations.Services.Activators
{
    public class OpsManagerAggregatedTasksServiceActivator : HotOperationsServiceActivator
    {
        public override ServiceHost CreateServiceHost(System.Uri[] baseAddresses)
        {
            var serviceHost = base.CreateServiceHost(baseAddresses);
            serviceHost.Authorization.ServiceAuthorizationManager = new HotOperationServiceAuthorizationManager();

            var policies = new List<IAuthorizationPolicy>();
            policies.Add(new HotOperationOpsManagerRoleAuthorizationPolicy(typeof(IOpsManagerAggregatedTasksService)));
            // The policy list is assigned as a new read-only collection, replacing whatever the
            // base host had configured.
            serviceHost.Authorization.ExternalAuthorizationPolicies = policies.AsReadOnly();

            return serviceHost;
        }

        public override string ServiceName
        {
            get { return "OpsManagerAggregatedTasksService"; }
        }
    }
}
