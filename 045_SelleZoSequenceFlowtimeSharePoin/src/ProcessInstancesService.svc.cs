/*
 * Hosts the process instances service through SharePointFlowtimeServiceActivator, which supplies
 * the host type. This class contributes only the service name.
 */
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ProcessEngine;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.ProcessEngine.Search;
using System.Xml.Serialization;
using SelleZo.Sequence.Delegation;
using System.ServiceModel.Activation;
using SelleZo.Sequence.Flowtime.Services.Activators;
using SelleZo.Sequence.DynamicProperties.Entities;
using System.Web;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class ProcessInstancesServiceActivator : SharePointFlowtimeServiceActivator
    {
        public override string ServiceName
        {
            get
            {
                // The base activator uses this name to select the process instances service.
                return "ProcessInstancesService";
            }
        }
    }
}
