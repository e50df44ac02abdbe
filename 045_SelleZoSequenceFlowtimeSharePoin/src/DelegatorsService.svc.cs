/*
 * Hosts the delegators service through SharePointFlowtimeServiceActivator, which creates the
 * ServiceHost. This class adds nothing except the service name.
 */
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Security;
using System.Xml.Serialization;
using SelleZo.Sequence.Delegation;
using System.ServiceModel.Activation;
using SelleZo.Sequence.Applications;
using SelleZo.Sequence.Exceptions;
using SelleZo.Sequence.Data.Caching;
using SelleZo.Sequence.Flowtime.Services.Activators;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class DelegatorsServiceActivator : SharePointFlowtimeServiceActivator
    {
        public override string ServiceName
        {
            get
            {
                // The name string matches the class prefix, with the Activator suffix dropped.
                return "DelegatorsService";
            }
        }
    }
}
