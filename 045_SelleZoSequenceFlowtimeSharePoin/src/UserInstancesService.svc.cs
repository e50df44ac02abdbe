/*
 * Hosts the user instances service under SharePoint and supplies only its service name.
 */
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Security;
using System.ServiceModel.Activation;
using SelleZo.Sequence.Flowtime.Services.Activators;
using System.Web;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class UserInstancesServiceActivator : SharePointFlowtimeServiceActivator
    {
        public override string ServiceName
        {
            get
            {
                // The base activator reads this name.
                return "UserInstancesService";
            }
        }
    }
}
