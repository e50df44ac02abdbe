/*
 * Hosts the business processes service under SharePoint. The host is created by
 * SharePointFlowtimeServiceActivator, and this class only names the service.
 */
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ProcessEngine;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ProcessEngine.Definition;
using System.Xml.Serialization;
using SelleZo.Sequence.ProcessEngine.Search;
using System.ServiceModel.Activation;
using SelleZo.Sequence.Flowtime.Services.Activators;
using SelleZo.Sequence.Definitions;
using SelleZo.Sequence.DynamicProperties.Entities;
using SelleZo.Sequence.Exceptions;
using System.Web;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class ProcessesServiceActivator : SharePointFlowtimeServiceActivator
    {
        public override string ServiceName
        {
            get
            {
                // The name here differs from the class name: it is BusinessProcessesService, not
                // ProcessesService.
                return "BusinessProcessesService";
            }
        }
    }

}
