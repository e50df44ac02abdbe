// Stand-in for Microsoft.SharePoint.Client.ServerRuntime, part of SharePoint (a whole host program
// that can't be had here): the web service host SharePoint's services run in, which takes every
// address a site answers at.
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Microsoft.SharePoint.Client.Services
{
    /// <summary>
    /// A web (REST) service host over several base addresses: the first address of each scheme is
    /// the host's base address and each other address gets an endpoint of its own, each with the
    /// web behavior.
    /// </summary>
    public class MultipleBaseAddressWebServiceHost : WebServiceHost
    {
        private readonly Uri[] extraAddresses;

        public MultipleBaseAddressWebServiceHost(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, FirstOfEachScheme(baseAddresses))
        {
            Uri[] first = FirstOfEachScheme(baseAddresses);
            extraAddresses = (baseAddresses ?? new Uri[0]).Where(a => !first.Contains(a)).ToArray();
        }

        protected override void OnOpening()
        {
            base.OnOpening();
            foreach (Uri address in extraAddresses)
            {
                foreach (ContractDescription contract in Description.Endpoints.Select(e => e.Contract).Distinct().ToList())
                {
                    var binding = new WebHttpBinding(address.Scheme == Uri.UriSchemeHttps ? WebHttpSecurityMode.Transport : WebHttpSecurityMode.None);
                    ServiceEndpoint endpoint = AddServiceEndpoint(contract.ContractType, binding, address);
                    endpoint.Behaviors.Add(new WebHttpBehavior());
                }
            }
        }

        private static Uri[] FirstOfEachScheme(Uri[] addresses)
        {
            return (addresses ?? new Uri[0]).GroupBy(a => a.Scheme).Select(g => g.First()).ToArray();
        }
    }
}
