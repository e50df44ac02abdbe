/*
 * Creates the WCF host through the base activator, then swaps in the hot-operation authorization
 * manager and attaches one role policy tied to the IAggregatedHotCasesService contract.
 */
using SelleZo.Sequence.HotOperations.Services.Configuration;
using System.Collections.Generic;
using System.IdentityModel.Policy;
using System.ServiceModel;

namespace SelleZo.Sequence.HotOperations.Services.Activators
{
    public class AggregatedHotCasesServiceActivator : HotOperationsServiceActivator
    {
        public override ServiceHost CreateServiceHost(System.Uri[] baseAddresses)
        {
            var serviceHost = base.CreateServiceHost(baseAddresses);
            serviceHost.Authorization.ServiceAuthorizationManager = new HotOperationServiceAuthorizationManager();

            var policies = new List<IAuthorizationPolicy>();
            policies.Add(new HotOperationOpsManagerRoleAuthorizationPolicy(typeof(IAggregatedHotCasesService)));
            // Assigning a new read-only list replaces any external policies the base host already
            // had rather than adding to them.
            serviceHost.Authorization.ExternalAuthorizationPolicies = policies.AsReadOnly();

            return serviceHost;
        }

        public override string ServiceName
        {
            get { return "AggregatedHotCasesService"; }
        }
    }
}
