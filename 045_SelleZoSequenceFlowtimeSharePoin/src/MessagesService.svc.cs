/*
 * Brings the messages service under SharePoint hosting. It inherits host construction from
 * SharePointFlowtimeServiceActivator and overrides only ServiceName.
 */
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Security;
using System.Xml.Serialization;
using SelleZo.Sequence.Delegation;
using System.ServiceModel.Activation;
using SelleZo.Sequence.ProcessEngine.Search;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.DynamicProperties.Entities;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Flowtime.Services.Activators;
using SelleZo.Sequence.Messaging.Flowtime;
using SelleZo.Sequence.Exceptions;
using SelleZo.Sequence.Flowtime.Controls.Services;
using System.Data.SqlClient;
using System.Web;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class MessagesServiceActivator : SharePointFlowtimeServiceActivator
    {
        public override string ServiceName
        {
            get
            {
                // This name string matches the activator's class name with the Activator suffix
                // removed.
                return "MessagesService";
            }
        }
    }
}
