/*
 * Hosts the group messages service through SharePointFlowtimeServiceActivator. That base class
 * builds the service host. This class only names the service.
 */
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Security;
using System.Xml.Serialization;
using SelleZo.Sequence.Delegation;
using System.ServiceModel.Activation;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ProcessEngine.Search;
using SelleZo.Sequence.Flowtime.Services.Activators;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Exceptions;
using System.Web;
namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class GroupMessagesServiceActivator : SharePointFlowtimeServiceActivator
    {
        public override string ServiceName
        {
            get
            {
                // The base activator reads this name to decide which service to host.
                return "GroupMessagesService";
            }
        }
    }
}
