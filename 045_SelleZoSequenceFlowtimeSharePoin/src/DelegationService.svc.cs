/*
 * Makes the delegation service available under SharePoint hosting. Host creation comes from
 * SharePointFlowtimeServiceActivator, and this class only supplies the service name.
 */
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services;
using System.Xml.Serialization;
using SelleZo.Sequence.Delegation;
using System.ServiceModel.Activation;
using SelleZo.Sequence.Flowtime.Services.Activators;
using SelleZo.Sequence.Exceptions;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class DelegationServiceActivator : SharePointFlowtimeServiceActivator
    {
        public override string ServiceName
        {
            get
            {
                // The base activator gets this service name from here.
                return "DelegationService";
            }
        }
    }
}
